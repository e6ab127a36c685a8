using Android.Views;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views;

public partial class StampPlacementFragment : ViewModelFragmentBase<StampPlacementFragment.Args, StampPlacementViewModel>, IMainTabBottomSheetFragment
{
	private partial class StampAdapter : CleanableRecyclerViewAdapter
	{
		private partial class StampPageViewHolder : RecyclerViewViewHolder
		{
			/// <summary>
			/// Derives from Java.Lang.Object because an interface passed to Android must be backed
			/// by a Java peer.
			/// </summary>
			private partial class StampViewGestureListener : Java.Lang.Object, GestureDetector.IOnGestureListener
			{
				/// <summary>
				/// Left empty so a press shows no feedback.
				/// </summary>
				public void OnShowPress(MotionEvent e)
				{
				}
				/// <summary>
				/// Left empty so a long press does nothing here.
				/// </summary>
				public void OnLongPress(MotionEvent e)
				{
				}
			}
		}
	}
}
