/*
 * Contract for an adapter that backs one calendar drawer type. It takes a view model and a
 * delegate, exposes transition intents and item creation requests as observables, focuses
 * asynchronously, and reacts when its main tab is selected or deselected. The type parameters are
 * contravariant, so an adapter written for a base delegate or view model type can stand in for a
 * more specific one.
 */
using Android.Content;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using System;
using System.Threading.Tasks;
using Garvivik.Client.Logics;
using static Garvivik.Client.Logics.Domains.Calendar.CalendarItemFocus;

#nullable enable
namespace Garvivik.Client.Droid.Views
{
    public interface ICalendarDrawerAdapter<in TDelegate, in TViewModel> : ICleanable
        where TDelegate : ICalendarDrawerAdapterDelegate
        where TViewModel : ICalendarDrawerViewModel
    {
        CalendarDrawerType TargetDrawerType { get; }

        IObservable<Intent> TransitionRequested { get; }

        IObservable<ICalendarItemCreationParameter> CalendarItemCreationRequested { get; }

        void SetViewModel(TViewModel viewModel);

        void Initialize(TDelegate calendarDelegate);

        Task FocusAsync(IFocus focus);

        void Update();

        void OnMainTabSelected(TDelegate calendarDelegate);

        void OnMainTabDeselected(TDelegate calendarDelegate);
    }
}
