using Garvivik.Client.Droid.Views.Components;
using View = Android.Views.View;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// View that hosts calendar adorner layer surfaces and can be cleaned up through ICleanable.
    /// </summary>
    public sealed partial class RenderNodeBasedCalendarAdornerDecoratorView : View, ICalendarAdornerLayerSurfaceContainer, ICleanable
    {
    }
}
