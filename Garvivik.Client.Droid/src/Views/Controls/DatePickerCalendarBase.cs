/*
 * Base for the app's date-picker calendars. It holds the current selection, the selectable term
 * and the set of indicated dates, and styles each day cell from them. Subclasses supply the real
 * views through the empty ScrollTo, Redraw and year-navigation hooks. SetUpView must run before
 * any cell is styled or any date is checked, because it loads the term, the flags, the main color
 * and the indicator drawable. ChangeSelectDay and ClearSelectDay change SelectedDate, ask for a
 * redraw of the affected cells, then scroll to a month. DateSelected exposes DateSelectedSubject
 * read-only, pairing each date with its validation result.
 */
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Content;
using Garvivik.Client.Droid.Views.Infrastructures;
using IReadOnlyDictionary = System.Collections.Generic.IReadOnlyDictionary<int, string>;
using System.Runtime.CompilerServices;
using System.Net.Http;
using Android.Content.Res;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views.Controls
{
    public class DatePickerCalendarBase : ICleanable
    {
        private bool _canSelectAnyDay;
        private bool _isCurrentMonthOnly;
        /// <summary>
        /// Dates that show the indicator image. When the set is non-empty it also limits which days
        /// can be selected, unless _canSelectAnyDay is set.
        /// </summary>
        private HashSet<UserDate> _indicatedDates = new HashSet<UserDate>();
        private UserTerm _term;
        /// <summary>
        /// Cached from the set's count in SetUpView. While false, no list restriction applies and
        /// indicator views are left untouched.
        /// </summary>
        private bool _hasIndicated;
        /// <summary>
        /// Read once from the application clock in the constructor, so "today" does not move while
        /// the calendar instance lives.
        /// </summary>
        private readonly UserDate _today;
        private readonly Color _textWhiteColor;
        private Drawable _indicatorDrawable;

        protected UserDate? SelectedDate { get; set; }

        public IObservable<(SelectDateValidateResult, UserDate)> DateSelected => DateSelectedSubject.AsObservable();

        protected Subject<(SelectDateValidateResult, UserDate)> DateSelectedSubject { get; } =
            new Subject<(SelectDateValidateResult, UserDate)>();

        private Color _mainColor;
        protected LifecycleOwner LifecycleOwner { get; }
        protected CompositeCleanable Cleanables { get; } = new CompositeCleanable();

        /// <summary>
        /// Cell backgrounds cached per viewType pattern. Each entry holds three slots: selected,
        /// today and plain.
        /// </summary>
        private Dictionary<int, Drawable[]> _backgroundDrawables;

        protected DatePickerCalendarBase()
        {
            _today = GarvivikApplication.Current.Clock.Now().UserDate;
            _textWhiteColor = KnownColors.White.ToAndroidColor();
            LifecycleOwner = new LifecycleOwner(Cleanables);
            _backgroundDrawables = new Dictionary<int, Drawable[]>();
        }

        public virtual void SetUpView(Context context, in DatePickerCalendarArgs args)
        {
            SelectedDate = args.SelectDate;
            // A null set becomes empty, which makes _hasIndicated false below and turns off the
            // indicated-list rule in CanSelectDate.
            _indicatedDates = args.IndicatedDates ?? new HashSet<UserDate>();
            _hasIndicated = 0 < _indicatedDates.Count;
            _canSelectAnyDay = args.CanSelectAnyDay;
            _isCurrentMonthOnly = args.IsCurrentMonthOnly;
            _term = args.SelectableTerm;
            _mainColor = args.MainColor;

            _indicatorDrawable = ContextCompat.GetDrawable(context, Resource.Drawable.image_footprint_thumbnail);
            // The indicator is tinted with the main color at 40% alpha.
            _indicatorDrawable.SetTintList(
                Android.Content.Res.ColorStateList.ValueOf(args.MainColor.SetAlpha(0.4f))
            );
            // Cached backgrounds were tinted with the previous _mainColor, so they are dropped and
            // rebuilt lazily with the new color.
            _backgroundDrawables.Clear();
        }

        public void ChangeSelectDay(UserDate date)
        {
            // Clamps the date into the term. Example: with a term from April 1 to April 30, May 3
            // becomes April 30 and March 28 becomes April 1. CanSelectDate is not consulted, so an
            // in-range date outside the indicated list is still selected.
            var selectDay = date < _term.Start ? _term.Start :
                    (_term.End < date ? _term.End : date);

            var oldSelectDate = SelectedDate;
            SelectedDate = selectDay;
            // Both the previous and the new date are passed so the subclass can repaint the cell
            // that lost the selection as well as the one that gained it.
            Redraw(oldSelectDate, selectDay);
            ScrollTo(selectDay.GetFirstDateOfMonth());
        }

        public void ClearSelectDay()
        {
            // Nothing to clear, so no redraw and no scroll happen.
            if (!SelectedDate.HasValue) { return; }

            var oldDate = SelectedDate.Value;
            SelectedDate = null;
            // Passing null as the previous date with the old date as the "new" one makes only the
            // formerly selected cell repaint.
            Redraw(null, oldDate);
            ScrollTo(_today.GetFirstDateOfMonth());
        }

        /// <summary>
        /// Checks run in order: the term range first, then the any-day flag, then the indicated
        /// list. If no indicated dates exist and any-day is off, an in-range date is still Valid.
        /// </summary>
        protected SelectDateValidateResult CanSelectDate(UserDate userDate)
        {
            if (userDate < _term.Start || _term.End < userDate)
            {
                return SelectDateValidateResult.OutOfSelectableRange;
            }

            if (_canSelectAnyDay) { return SelectDateValidateResult.Valid; }

            if (_hasIndicated && !_indicatedDates.Contains(userDate))
            {
                return SelectDateValidateResult.NotContainIndicateList;
            }

            return SelectDateValidateResult.Valid;
        }

        /// <summary>
        /// Empty hook for subclasses. It receives the first day of the month to show.
        /// </summary>
        protected virtual void ScrollTo(UserDate targetDate)
        {
        }

        /// <summary>
        /// Empty hook for subclasses that page by year.
        /// </summary>
        public virtual void OnNextYear()
        {
        }

        public virtual void OnPreviousYear()
        {
        }

        protected void SetCellStyle(TextView view, UserDate date,
            bool isFocusMonthEven, int viewType = 5)
        {
            // The TextView's parent is the cell. The indicator view and the background are set on
            // the cell, not on the text.
            var cell = (View)view.Parent;

            var isContain = false;
            // Without indicated dates, isContain stays false and the indicator view keeps whatever
            // state it already had.
            if (_hasIndicated)
            {
                isContain = _indicatedDates.Contains(date);
                var indicator = cell.FindById<View>(Resource.Id.imageView_indicator);
                indicator.Visibility = isContain.ToViewState();
                indicator.Background = isContain ? _indicatorDrawable : null;
            }

            // This display rule needs the date inside the term and either any-day selection or
            // membership in the indicated set. With an empty set and any-day off, every day is
            // drawn as not selectable.
            var isSelectableDate = _term.Start <= date && date <= _term.End &&
                                   (_canSelectAnyDay || isContain);

            var isSelectedDate = SelectedDate.HasValue && SelectedDate.Value.Equals(date);
            var isToday = date.Equals(_today);
            // Month parity picks the focused month. Example: a date in March (odd) with
            // isFocusMonthEven false is in focus, while a date in April is not.
            var isFocusDate = (date.Month & 1) == 0 ? isFocusMonthEven : !isFocusMonthEven;

            view.Text = date.Day.ToString();
            // Days that cannot be selected get 0.2 alpha. Selectable days get 0.4 only when
            // current-month-only is on and the day is neither in the focused month nor selected.
            // Everything else gets full opacity.
            var alpha = isSelectableDate ? ((!_isCurrentMonthOnly || isFocusDate || isSelectedDate) ? 1f : 0.4f) : 0.2f;
            // Selected days use white text, to read on the solid main-color background. Other days
            // take the color that the date itself reports.
            view.SetTextColor(isSelectedDate ? _textWhiteColor.SetAlpha(alpha) : date.GetAndroidColor().SetAlpha(alpha));

            cell.Background = GetBackgroundDrawables(isSelectedDate, isToday, viewType, view);
        }

        Drawable GetBackgroundDrawables(bool selected, bool today, int pattern, TextView view)
        {
            // The first request for a pattern builds its drawables from this view's context. Later
            // cells with the same pattern reuse them.
            if (!_backgroundDrawables.TryGetValue(pattern, out var drawables))
            {
                drawables = CreateDrawables(view);
                _backgroundDrawables.Add(pattern, drawables);
            }

            // Selection wins over today. A selected today gets the solid background, and a plain
            // day gets null, meaning no background.
            return(selected, today) switch
            {
                (true, _) => drawables[0],
                (false, true) => drawables[1],
                (false, false) => drawables[2]
            };
        }

        /// <summary>
        /// Builds two separately loaded copies of the same shape, one tinted with the solid main
        /// color and one with the main color at 20% alpha.
        /// </summary>
        private Drawable[] CreateDrawables(TextView view)
        {
            var mainColorDrawable =
                        ContextCompat.GetDrawable(view.Context, Resource.Drawable.calendar_select_day_background);
            mainColorDrawable.SetTintList(ColorStateList.ValueOf(_mainColor));

            var mainTransparentDrawable =
                        ContextCompat.GetDrawable(view.Context, Resource.Drawable.calendar_select_day_background);
            mainTransparentDrawable.SetTintList(ColorStateList.ValueOf(_mainColor.SetAlpha(0.2f)));

            return new Drawable[]
            {
                mainColorDrawable,
                mainTransparentDrawable,
                null,
            };
        }

        /// <summary>
        /// Empty hook. previousDate is null when there was no earlier selection.
        /// </summary>
        protected virtual void Redraw(UserDate? previousDate, UserDate newDate)
        {
        }

        public void Cleanup()
        {
            // Disposes everything registered in Cleanables, including what LifecycleOwner was
            // built on.
            Cleanables.Dispose();
        }
    }
}
