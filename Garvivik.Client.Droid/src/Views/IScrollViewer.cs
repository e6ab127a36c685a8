/*
 * Exposes its viewport as a reactive adorner rectangle.
 */
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public interface IScrollViewer
    {
        IReadOnlyReactiveProperty<AdornerRect> Viewport { get; }
    }
}
