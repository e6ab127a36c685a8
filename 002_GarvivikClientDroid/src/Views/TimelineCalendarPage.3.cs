using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{

    public partial class TimelineCalendarPage : LinearLayout, ICleanable
    {
        /// <summary>
        /// Detects gestures on the timeline page.
        /// </summary>
        private partial class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            /// <summary>
            /// Returning true claims the down event. If it returned false, the detector would drop
            /// the rest of the gesture, such as scrolls, flings and taps.
            /// </summary>
            public override bool OnDown(MotionEvent e)
            {
                return true;
            }
        }
    }
}
