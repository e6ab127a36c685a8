/*
 * A weekly layer names its core by string; the core signals render requests, registers listeners
 * as a disposable, and tries to get cached renderers per week.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public interface IWeeklyAdornerLayer
    {
        string CoreName { get; }
    }

    public interface IWeeklyAdornerLayerCore
    {
        IObservable<WeeklyLayerRenderRequestArgs> RenderingRequested { get; }

        IDisposable RegisterListeners();

        bool TryGetRenderers(UserWeek week, out WeeklyLayerCachedRenderers renderers);
    }
}
