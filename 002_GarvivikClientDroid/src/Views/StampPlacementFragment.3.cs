using Android.Views;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    public partial class StampPlacementFragment : ViewModelFragmentBase<StampPlacementFragment.Args, StampPlacementViewModel>, IMainTabBottomSheetFragment
    {
        /// <summary>
        /// Adapter for the stamp pages shown in the placement sheet.
        /// </summary>
        private partial class StampAdapter : CleanableRecyclerViewAdapter
        {
            /// <summary>
            /// Holds one page of stamps.
            /// </summary>
            private partial class StampPageViewHolder : RecyclerViewViewHolder
            {
                /// <summary>
                /// Derives from Java.Lang.Object because the Java gesture interface must be backed
                /// by a Java peer object.
                /// </summary>
                private partial class StampViewGestureListener : Java.Lang.Object, GestureDetector.IOnGestureListener
                {
                    /// <summary>
                    /// Press feedback is not used, so this is left empty.
                    /// </summary>
                    public void OnShowPress(MotionEvent e)
                    {
                    }

                    /// <summary>
                    /// Long presses are ignored for stamps.
                    /// </summary>
                    public void OnLongPress(MotionEvent e)
                    {
                    }
                }
            }
        }
    }
}
