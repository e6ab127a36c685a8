/*
 * Adds an adorner cache, drawer state and a nullable selected stamp to the inherited band-step
 * source and month provider; the two state properties are read-only reactive.
 */
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface ICalendarAdornerViewModel : IMaxBandStepsSource, ICalendarAdornerMonthProvider
    {
        ICalendarAdornerCache Cache { get; }
        IReadOnlyReactiveProperty<DrawerState> DrawerState { get; }
        IReadOnlyReactiveProperty<SelectedStamp?> SelectedStamp { get; }
    }

    public interface ICalendarAdornerMonthProvider
    {
        IReadOnlyReactiveProperty<UserMonth> StandardMonth { get; }
    }
}
