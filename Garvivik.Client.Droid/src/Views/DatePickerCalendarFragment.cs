/*
 * Wraps a DatePicker view in a fragment that is configured from Args through a
 * DatePickerCalendarViewModel. When the view is created, the constructor's handler finds the
 * picker and forwards its selections into a subject exposed as DateSelected. The same handler
 * passes on the complete and unconfigured callbacks and starts the picker with the user's calendar
 * layout and first day of week. InitializeViewModel starts loading the view model from Args, and
 * SetupView then builds the calendar range and toggles the complete, unconfigured and year-move
 * controls. The two callbacks are only picked up if they are set before the view is created.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using MessagePack;
using Nito.AsyncEx;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Object = Java.Lang.Object;
using AColor = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views
{
    public class DatePickerCalendarFragment : ViewModelFragmentBase<DatePickerCalendarFragment.Args, DatePickerCalendarViewModel>
    {
        /// <summary>
        /// The static factories below cover the known uses; any field a factory leaves out keeps
        /// its default, so false or null.
        /// </summary>
        public class Args : FragmentArgs<DatePickerCalendarFragment>
        {
            [Key(0)]
            public bool CanComplete { get; set; }

            [Key(1)]
            public bool CanChooseUnconfigured { get; set; }

            [Key(2)]
            public UserDate? SelectedDate { get; set; }

            [Key(3)]
            public bool CanMoveYears { get; set; }

            [Key(4)]
            public UserDate? FocusedDate { get; set; }

            [Key(5)]
            public bool CanSelectAnyDay { get; set; }

            [Key(6)]
            public IReadOnlyList<UserDate>? IndicatedDates { get; set; }

            [Key(7)]
            public UserDate SelectableTermStart { get; set; }

            /// <summary>
            /// Plain date choice: no complete or unconfigured controls, and the whole calendar
            /// range is selectable. FocusedDate is left null, so focus falls to the selected date
            /// and then to today.
            /// </summary>
            public static Args Create(UserDate? selectedDate, bool canSelectAnyDay = true, IReadOnlyList<UserDate>? indicatedDates = null) =>
                new Args
                {
                    CanComplete = false,
                    CanChooseUnconfigured = false,
                    SelectedDate = selectedDate,
                    CanSelectAnyDay = canSelectAnyDay,
                    IndicatedDates = indicatedDates,
                    SelectableTermStart = Client.Logics.Domains.Calendar.Calendar.FirstDate
                };

            /// <summary>
            /// Shows the complete control, and optionally the unconfigured one, over the full
            /// calendar range.
            /// </summary>
            public static Args CreateForDateTimePicker(UserDate? selectedDate, bool unconfigured) =>
                new Args
                {
                    SelectedDate = selectedDate,
                    CanComplete = true,
                    CanChooseUnconfigured = unconfigured,
                    CanSelectAnyDay = true,
                    SelectableTermStart = Client.Logics.Domains.Calendar.Calendar.FirstDate
                };

            /// <summary>
            /// The selectable range begins at minimumSelectionDate. With no selected date, the view
            /// opens on that minimum date.
            /// </summary>
            public static Args CreateForRoutineDueDate(UserDate? selectedDate, UserDate minimumSelectionDate) =>
                new Args
                {
                    SelectedDate = selectedDate,
                    CanComplete = false,
                    CanChooseUnconfigured = true,
                    CanMoveYears = true,
                    FocusedDate = selectedDate ?? minimumSelectionDate,
                    CanSelectAnyDay = true,
                    SelectableTermStart = minimumSelectionDate
                };

            /// <summary>
            /// No date is preselected; the view opens on initialDate and year navigation is shown.
            /// </summary>
            public static Args CreateForMovingDate(UserDate initialDate) =>
                new Args
                {
                    CanComplete = false,
                    CanChooseUnconfigured = false,
                    CanMoveYears = true,
                    FocusedDate = initialDate,
                    CanSelectAnyDay = true,
                    SelectableTermStart = Client.Logics.Domains.Calendar.Calendar.FirstDate
                };
        }

        /// <summary>
        /// Created once per fragment instance, so subscribers of DateSelected keep receiving values
        /// across view recreation.
        /// </summary>
        private readonly Subject<(SelectDateValidateResult result, UserDate selected)> _dateSelected =
            new Subject<(SelectDateValidateResult result, UserDate selected)>();

        /// <summary>
        /// Assigned in the view-created handler; SetupView and ChangeSelectDate depend on that
        /// handler having already run.
        /// </summary>
        private DatePicker _datePicker = default!;
        public IObservable<(SelectDateValidateResult result, UserDate selected)> DateSelected => _dateSelected.AsObservable();

        protected override bool RequireApplicationStarted => false;

        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource => Resource.Layout.fragment_datepicker_calendar;

        public Action? OnCompleteClickAction { get; set; }

        public Action? OnUnconfiguredClickAction { get; set; }

        public DatePickerCalendarFragment() =>
            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(a =>
                {
                    // If the fragment is not attached, none of the picker wiring happens.
                    if (!this.IsAttached("Fragment がアタッチされていません")) return;

                    _datePicker = a.View.FindById<DatePicker>(Resource.Id.datePicker);
                    // The inner subscription is tied to ViewCleanable and is dropped with the
                    // view, while the subject itself stays.
                    _datePicker.DateSelected.SubscribeWeak(x => _dateSelected.OnNext(x))
                        .AddTo(ViewCleanable);

                    // The picker's callbacks are replaced only when one was supplied, leaving the
                    // picker's own values otherwise.
                    if (OnCompleteClickAction != null)
                    {
                        _datePicker.OnCompleteClick = OnCompleteClickAction;
                    }

                    if (OnUnconfiguredClickAction != null)
                    {
                        _datePicker.OnUnconfiguredClick = OnUnconfiguredClickAction;
                    }

                    _datePicker.Initialize(RequireContext(),
                        GarvivikApplication.Current.UserContext.UserPreference.MonthlyCalendarType.Value,
                        GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek());
                })
                .AddTo(LifetimeCleanable);

        protected override DatePickerCalendarViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            new DatePickerCalendarViewModel(lifecycle);

        /// <summary>
        /// Starts the view model's asynchronous initialization without awaiting it.
        /// </summary>
        protected override void InitializeViewModel(DatePickerCalendarViewModel viewModel, Args args) =>
            viewModel.InitializeAsync(
                args.CanComplete,
                args.CanChooseUnconfigured,
                args.SelectedDate, 
                args.CanMoveYears, 
                args.FocusedDate, 
                args.CanSelectAnyDay,
                args.IndicatedDates, 
                args.SelectableTermStart)
                .Forget();

        protected override void SetupView(DatePickerCalendarViewModel viewModel, Android.Views.View view)
        {
            // Today's date taken from the app clock, using the date parts of its DateTimeOffset in
            // that offset.
            UserDate Today()
            {
                var now = GarvivikApplication.Current.Clock.Now();
                return new UserDate(now.DateTimeOffset.Year, now.DateTimeOffset.Month, now.DateTimeOffset.Day);
            }

            var type = GarvivikApplication.Current.UserContext.UserPreference.MonthlyCalendarType.Value;
            // Focus priority is explicit focus, then the selected date, then today.
            var focusDate = viewModel.FocusedDate ?? viewModel.SelectedDate ?? Today();
            // A null list of indicated dates becomes an empty set, so the calendar always receives
            // a set.
            var indicatedDates = viewModel.IndicatedDates == null
                ? new HashSet<UserDate>()
                : new HashSet<UserDate>(viewModel.IndicatedDates);
            var calendarArgs = CreateCalendarArgs(
                type,
                viewModel.SelectedDate, 
                indicatedDates, 
                viewModel.CanSelectAnyDay,
                focusDate, 
                viewModel.SelectableTermStart);
            _datePicker.SetUpCalendar(calendarArgs);
            // Each flag from the view model is converted with ToViewState to set the visibility of
            // a control.
            _datePicker.CompleteViewVisibility = viewModel.CanComplete.ToViewState();
            _datePicker.UnconfiguredViewVisibility = viewModel.CanChooseUnconfigured.ToViewState();
            _datePicker.MoveYearVisibility = viewModel.CanMoveYears.ToViewState();
        }

        private DatePickerCalendarArgs CreateCalendarArgs(MonthlyCalendarType type, UserDate? selectDate,
            HashSet<UserDate> indicatedDates, bool canSelectAnyDay, UserDate focusDate, UserDate selectableTermStart)
        {
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();
            // The active term always spans the whole calendar. The selectable term only differs
            // when selectableTermStart is later than FirstDate, as in CreateForRoutineDueDate.
            var activeTerm = new UserTerm(Client.Logics.Domains.Calendar.Calendar.FirstDate, Client.Logics.Domains.Calendar.Calendar.LastDate);
            var selectableTerm = new UserTerm(selectableTermStart, Client.Logics.Domains.Calendar.Calendar.LastDate);
            var color = GarvivikApplication.Current.Theme.Current.MainColor.ToAndroidColor();
            // In the endless (vertical) month layout the previous-month button is disabled.
            var disableLastMonthButton = type == MonthlyCalendarType.Vertical;


            return new DatePickerCalendarArgs(activeTerm, headDayOfWeek, selectDate, indicatedDates, canSelectAnyDay,
                color, disableLastMonthButton, focusDate, selectableTerm);
        }

        /// <summary>
        /// Updates both the view model and the picker, so a later SetupView rebuilds the calendar
        /// around the new date.
        /// </summary>
        public void ChangeSelectDate(UserDate date)
        {
            ViewModel.SelectedDate = date;
            _datePicker.ChangeSelectDate(date);
        }
    }
}
