using Android.Views;
using Android.Widget;

namespace Garvivik.Client.Droid.Views;

public partial class TimelineCalendarPage : LinearLayout, Components.ICleanable
{
	private partial class GestureListener : GestureDetector.SimpleOnGestureListener
	{
		/// <summary>
		/// Returning true claims the down event; without it the detector drops the rest of the
		/// gesture.
		/// </summary>
		public override bool OnDown(MotionEvent e)
		{
			return true;
		}
	}
}
