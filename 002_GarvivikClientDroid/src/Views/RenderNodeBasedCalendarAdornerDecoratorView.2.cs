using Android.Views;

namespace Garvivik.Client.Droid.Views;

/// <summary>
/// Cleanable, so owners can release its resources when the view is torn down.
/// </summary>
public sealed partial class RenderNodeBasedCalendarAdornerDecoratorView : View, ICalendarAdornerLayerSurfaceContainer, Components.ICleanable
{
}
