/*
 * Page host with reactive page info and drawer state, a stamp deselection signal, and a method to
 * change drawer state.
 */
using System;
using System.Reactive;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface IHorizontalCalendarPageHost
    {
        IReadOnlyReactiveProperty<HorizontalCalendarPageInfo> CurrentPageInfo { get; }
        IReadOnlyReactiveProperty<DrawerState> DrawerState { get; }
        IObservable<Unit> StampDeselectionRequested { get; }

        void UpdateDrawerState(DrawerState drawerState);
    }
}
