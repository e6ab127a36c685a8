/*
 * Supplies shared pieces for adorner layers: a reactive width, an input provider, a surface
 * factory keyed by layer name, and resource lookup.
 */
using Android.Graphics.Drawables;
using AndroidX.Annotations;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public interface ICalendarAdornerLayerSurfaceContainer
    {
        IReadOnlyReactiveProperty<int> Width { get; }

        CalendarAdornerInputProvider InputProvider { get; }

        ICalendarAdornerLayerSurface CreateLayerSurface(string layerName);

        int ResolveDimensionPixelSize([DimenRes] int resourceId);
        Drawable? ResolveDrawable([DrawableRes] int resourceId);
    }
}
