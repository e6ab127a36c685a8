/*
 * Hosts a month calendar picker made of an inflated layout plus a vertical or horizontal calendar
 * object, and republishes that calendar's date picks through DateSelected. Initialize must run
 * first: it inflates the layout for the chosen type, creates the calendar, wires the complete,
 * unconfigured, previous-year and next-year buttons, and registers the calendar and its
 * subscription for disposal. SetUpCalendar then fills the weekday header and passes the arguments
 * on to the calendar. ChangeSelectDate and the year buttons act on that same calendar, and Cleanup
 * disposes what Initialize collected.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// Carries every setting SetUpCalendar hands to the calendar; SetUpCalendar and SetUpView take
    /// it with in, so the readonly struct is passed by reference.
    /// </summary>
    public readonly struct DatePickerCalendarArgs
    {
        /// <summary>
        /// Range of dates laid out; the vertical calendar makes one row per seven days of it,
        /// counted from its start.
        /// </summary>
        public readonly UserTerm Term;
        public readonly DayOfWeek DayOfWeek;
        public readonly UserDate? SelectDate;
        public readonly HashSet<UserDate> IndicatedDates;
        public readonly bool CanSelectAnyDay;
        public readonly Color MainColor;
        public readonly bool IsCurrentMonthOnly;
        /// <summary>
        /// The vertical calendar scrolls here on setup, and the parity of its month decides which
        /// months get shaded.
        /// </summary>
        public readonly UserDate FocusDate;
        public readonly UserTerm SelectableTerm;

        public DatePickerCalendarArgs(UserTerm term, DayOfWeek dayOfWeek, UserDate? selectDate, HashSet<UserDate> indicatedDates, bool canSelectAnyDay, Color mainColor, bool isCurrentMonthOnly, UserDate focusDate, UserTerm selectableTerm)
        {
            Term = term;
            DayOfWeek = dayOfWeek;
            SelectDate = selectDate;
            IndicatedDates = indicatedDates;
            CanSelectAnyDay = canSelectAnyDay;
            MainColor = mainColor;
            IsCurrentMonthOnly = isCurrentMonthOnly;
            FocusDate = focusDate;
            SelectableTerm = selectableTerm;
        }
    }

    [Register("jp/co/garvivik/views/controls/DatePicker")]
    public class DatePicker : LinearLayout, ICleanable
    {
        /// <summary>
        /// Reads and writes the visibility of the complete button; this, like the other views, is
        /// only set after Initialize.
        /// </summary>
        public ViewStates CompleteViewVisibility
        {
            get => _completeView.Visibility;
            set => _completeView.Visibility = value;
        }

        public ViewStates UnconfiguredViewVisibility
        {
            get => _unconfiguredView.Visibility;
            set => _unconfiguredView.Visibility = value;
        }

        /// <summary>
        /// The getter reads only the previous button, while the setter keeps both year buttons in
        /// step.
        /// </summary>
        public ViewStates MoveYearVisibility
        {
            get => _previousView.Visibility;
            set
            {
                _previousView.Visibility = value;
                _nextView.Visibility = value;
            }
        }

        /// <summary>
        /// Write-only callbacks; a null one is skipped by the ?.Invoke in the click handlers.
        /// </summary>
        public Action OnCompleteClick { private get; set; }

        public Action OnUnconfiguredClick { private get; set; }

        /// <summary>
        /// Exposes the subject only as an observable, so subscribers cannot push values; it carries
        /// the validation result as well as the date.
        /// </summary>
        public IObservable<(SelectDateValidateResult result, UserDate date)> DateSelected => _dateSelected.AsObservable();

        private readonly CompositeCleanable _cleanables = new CompositeCleanable();
        private readonly Subject<(SelectDateValidateResult result, UserDate date)> _dateSelected = new Subject<(SelectDateValidateResult result, UserDate date)>();

        private TextView _completeView;
        private TextView _unconfiguredView;
        private TextView _previousView;
        private TextView _nextView;
        private DatePickerCalendarBase _calendar;

        protected DatePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public DatePicker(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        /// <summary>
        /// Must be called once before SetUpCalendar, ChangeSelectDate or the visibility properties,
        /// which all use fields assigned here.
        /// </summary>
        public void Initialize(Context context, MonthlyCalendarType type, DayOfWeek headDayOfWeek)
        {
            // Inflate with attachToRoot set to true adds the layout under this view and returns
            // this view, so the lookups below search this picker.
            var pickerLayout = LayoutInflater.From(context).Inflate(type == MonthlyCalendarType.Vertical ? Resource.Layout.view_date_picker_vertical : Resource.Layout.view_date_picker_horizontal, this, true);
            _calendar = type == MonthlyCalendarType.Vertical
                ? new DatePickerCalendarVertical(this, headDayOfWeek)
                : new DatePickerCalendarHorizontal(this, headDayOfWeek);
            // Both the forwarding subscription and the calendar go into _cleanables, so Cleanup
            // releases them together.
            _calendar.DateSelected.SubscribeWeak(x => _dateSelected.OnNext(x)).AddTo(_cleanables);
            _cleanables.Add(_calendar);

            _completeView = pickerLayout.FindById<TextView>(Resource.Id.date_picker_complete_view_text);
            // Clickable stays off only while the callback runs and is restored right after it.
            _completeView.Click += (s, e) =>
            {
                _completeView.Clickable = false;
                OnCompleteClick?.Invoke();
                _completeView.Clickable = true;
            };
            _unconfiguredView = pickerLayout.FindById<TextView>(Resource.Id.date_picker_unconfigured_text);
            // The callback runs before ClearSelectDay, so the calendar still holds the old
            // selection while it executes.
            _unconfiguredView.Click += (s, e) =>
            {
                _unconfiguredView.Clickable = false;
                OnUnconfiguredClick?.Invoke();
                _calendar.ClearSelectDay();
                _unconfiguredView.Clickable = true;
            };
            _previousView = pickerLayout.FindById<TextView>(Resource.Id.date_picker_previous_image);
            _previousView.Click += (s, e) =>
            {
                _previousView.Clickable = false;
                _calendar.OnPreviousYear();
                _previousView.Clickable = true;
            };
            _nextView = pickerLayout.FindById<TextView>(Resource.Id.date_picker_next_image);
            _nextView.Click += (s, e) =>
            {
                _nextView.Clickable = false;
                _calendar.OnNextYear();
                _nextView.Clickable = true;
            };
        }

        public void SetUpCalendar(in DatePickerCalendarArgs args)
        {
            void SetWeekHeader(View layout, DayOfWeek headDayOfWeek)
            {
                var textViews = new[]
                {
                    layout.FindById<TextView>(Resource.Id.date_picker_first_day_text),
                    layout.FindById<TextView>(Resource.Id.date_picker_second_day_text),
                    layout.FindById<TextView>(Resource.Id.date_picker_third_day_text),
                    layout.FindById<TextView>(Resource.Id.date_picker_fourth_day_text),
                    layout.FindById<TextView>(Resource.Id.date_picker_fifth_day_text),
                    layout.FindById<TextView>(Resource.Id.date_picker_sixth_day_text),
                    layout.FindById<TextView>(Resource.Id.date_picker_seventh_day_text)
                };
                // Cell i shows headDayOfWeek.AfterDays(i), with SecondaryBlack passed to
                // GetAndroidColor as the default color.
                for (var i = 0; i < 7; i++)
                {
                    var current = headDayOfWeek.AfterDays(i);
                    var tv = textViews[i];
                    tv.Text = current.ToShortName();
                    tv.SetTextColor(current.GetAndroidColor(KnownColors.SecondaryBlack.ToAndroidColor()));
                }
            }

            // The header order comes from args.DayOfWeek, while the vertical adapter builds rows
            // from the day given to Initialize, so the two have to match for columns to line up.
            SetWeekHeader(this.FindById<LinearLayout>(Resource.Id.date_picker_day_of_week_header_layout), args.DayOfWeek);
            _calendar.SetUpView(Context, in args);
        }

        public void ChangeSelectDate(UserDate date) => _calendar.ChangeSelectDay(date);

        /// <summary>
        /// Disposes the calendar and the forwarding subscription registered in Initialize.
        /// </summary>
        public void Cleanup() => _cleanables.Dispose();
    }
}
