using Android.Widget;

namespace Garvivik.Client.Droid.Views;

public sealed class CalendarAdornerLayerView : FrameLayout, ICalendarAdornerLayerSurface
{
	/// <summary>
	/// Always false, so callers never take the render node path for this surface.
	/// </summary>
	public bool RenderNodeEnabled
		=> false;
}
