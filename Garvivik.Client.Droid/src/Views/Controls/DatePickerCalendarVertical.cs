/*
 * Shows the date range as a vertically scrolling list of week rows, paints alternating month
 * shading and large month numbers behind the rows, and turns cell taps into validated selections.
 * The constructor wires the RecyclerView, an Adapter that computes weeks from the term start, and
 * an ItemDecoration that draws behind the rows. SetUpView must then run to give the adapter its
 * term and attach it and the layout manager. Row positions are week numbers minus the first week's
 * number, a mapping that ScrollTo, MoveYear and Redraw all depend on. A click flows from the
 * adapter's subject through CanSelectDate and out through DateSelectedSubject.
 */
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views.Controls
{
    public class DatePickerCalendarVertical : DatePickerCalendarBase
    {
        private readonly LinearLayoutManager _layoutManager;
        private readonly Adapter _adapter;
        private readonly RecyclerView _recyclerView;

        /// <summary>
        /// Week number of the term's first day; subtracting it from any week number gives that
        /// week's row.
        /// </summary>
        private int _startWeekNumber;
        private DayOfWeek _dayOfWeek;
        /// <summary>
        /// Starts at -1 so that the first scroll event always writes the month label.
        /// </summary>
        private int _previousPosition = -1;

        public DatePickerCalendarVertical(View view, DayOfWeek dayOfWeek)
        {
            _recyclerView = view.FindById<RecyclerView>(Resource.Id.recycler_vertical_calendar);
            _layoutManager = new LinearLayoutManager(view.Context);
            _adapter = new Adapter(this, LifecycleOwner, dayOfWeek);

            _recyclerView.AddItemDecoration(new ItemDecoration(dayOfWeek, _adapter, _layoutManager));
            _recyclerView.ScrollChange += (s, e) =>
            {
                var newPosition = _layoutManager.FindFirstCompletelyVisibleItemPosition();
                if (newPosition == _previousPosition)
                {
                    return;
                }

                _previousPosition = newPosition;
                // Uses the week's last day, so a row that spans two months labels the later month.
                var userDate = _adapter.GetWeek(newPosition).Term.End;
                view.FindById<TextView>(Resource.Id.calendar_month_text).Text = userDate.ToYearMonthString();
            };
            // With no item animator, the partial NotifyItemChanged calls from Redraw restyle cells
            // in place without a change animation.
            _recyclerView.SetItemAnimator(null);

            // The clicked row and column are turned back into a date; only a Valid result stores
            // it and redraws, but every result, valid or not, is published.
            _adapter.DateSelected.SubscribeWeak(x =>
            {
                // Captured before SelectedDate is overwritten, so Redraw can restyle the old cell
                // too.
                var previousDate = SelectedDate;
                var selectedDate = _adapter.GetWeek(x.Week)[x.Pos];
                var result = CanSelectDate(selectedDate);
                if (result == SelectDateValidateResult.Valid)
                {
                    SelectedDate = selectedDate;
                    Redraw(previousDate, selectedDate);
                }
                DateSelectedSubject.OnNext((result, selectedDate));
            }).AddTo(Cleanables);
        }

        /// <inheritdoc />
        public override void SetUpView(Context context, in DatePickerCalendarArgs args)
        {
            base.SetUpView(context, args);

            // Setup runs before SetAdapter so ItemCount and Term are already set when the
            // RecyclerView first queries the adapter.
            _adapter.Setup(args.Term, args.FocusDate);
            _recyclerView.SetAdapter(_adapter);
            _recyclerView.HasFixedSize = true;
            _dayOfWeek = args.DayOfWeek;
            // Rows are weeks counted from the term's first week, as the adapter makes them.
            _startWeekNumber = UserWeek.FromDate(args.Term.Start, _dayOfWeek).WeekNumber;

            // LinearLayoutManager keeps a pending scroll position and applies it on its first
            // layout, so the scroll can be requested before the manager is attached.
            ScrollTo(args.FocusDate);
            _recyclerView.SetLayoutManager(_layoutManager);
        }

        protected override void ScrollTo(UserDate targetDate)
        {
            var userWeek = UserWeek.FromDate(targetDate, _dayOfWeek);
            // For example, if the term starts in week 10 and the target date is in week 14, the
            // list scrolls so row 4 is at the top.
            _layoutManager.ScrollToPositionWithOffset(userWeek.WeekNumber - _startWeekNumber, 0);
        }

        /// <summary>
        /// Takes the last day of the first fully visible week, moves it by increment years, snaps
        /// it to the first of that month and clamps it to the term. A visible week ending on the
        /// 3rd of a month lands on the 1st of that month one year later.
        /// </summary>
        private UserDate MoveYear(int increment)
        {
            var firstVisibleItemPos = _layoutManager.FindFirstCompletelyVisibleItemPosition();
            var term = _adapter.GetWeek(firstVisibleItemPos).Term;
            var dateOftargetMonth = term.End.AddYears(increment).GetFirstDateOfMonth();
            // Clamping keeps the target date inside the term, so ScrollTo never asks for a row
            // past the ends.
            if (0 < increment)
            {
                if (_adapter.Term.End < dateOftargetMonth)
                {
                    dateOftargetMonth = _adapter.Term.End;
                }
            }

            if (increment < 0)
            {
                if (dateOftargetMonth < _adapter.Term.Start)
                {
                    dateOftargetMonth = _adapter.Term.Start;
                }
            }

            return dateOftargetMonth;
        }

        public override void OnNextYear()
        {
            var targetDate = MoveYear(1);
            ScrollTo(targetDate);
        }

        public override void OnPreviousYear()
        {
            var targetDate = MoveYear(-1);
            ScrollTo(targetDate);
        }

        /// <summary>
        /// Turns each date into a row and column and notifies only the affected rows, passing the
        /// column indexes as the payload that OnBindViewHolder restyles.
        /// </summary>
        protected override void Redraw(UserDate? previousDate, UserDate newDate)
        {
            UserWeek UserDateToUserWeek(UserDate userDate) => UserWeek.FromDate(userDate, _dayOfWeek);

            // Column of a weekday relative to the first column; with Monday first, Sunday gives 0
            // - 1 + 7 = 6.
            int GetDayPosition(DayOfWeek dayOfWeek)
            {
                if (_dayOfWeek > dayOfWeek)
                {
                    return dayOfWeek - _dayOfWeek + 7;
                }

                return dayOfWeek - _dayOfWeek;
            }

            var newWeek = UserDateToUserWeek(newDate);
            var newDay = GetDayPosition(newDate.DayOfWeek);
            var newPos = newWeek.WeekNumber - _startWeekNumber;
            if (previousDate.HasValue)
            {
                var previousWeek = UserDateToUserWeek(previousDate.Value);
                var previousDay = GetDayPosition(previousDate.Value.DayOfWeek);
                var previousPos = previousWeek.WeekNumber - _startWeekNumber;
                // One notification covers both cells when they share a row; Distinct drops the
                // repeated column when the same day is picked again.
                if (newPos == previousPos)
                {
                    var payload = new [] {newDay, previousDay}.Distinct().ToArray();
                    _adapter.NotifyItemChanged(newPos, payload);
                }
                else
                {
                    _adapter.NotifyItemChanged(newPos, new[] {newDay });
                    _adapter.NotifyItemChanged(previousPos, new[] { previousDay });
                }
            }
            else
            {
                _adapter.NotifyItemChanged(newPos, new[] { newDay });
            }
        }

        /// <summary>
        /// Supplies week rows computed on demand from Term.Start and reports each cell click as its
        /// row and column.
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter
        {
            public UserTerm Term { get; private set;}
            /// <summary>
            /// True when the focus month is even; the decoration shades months whose parity differs
            /// from this, so the focus month stays unshaded.
            /// </summary>
            public bool IsFocusMonthEven { get; private set; }

            public override int ItemCount => _itemCount;

            public IObservable<(int Week, int Pos)> DateSelected => _dateSelected.AsObservable();

            /// <summary>
            /// Lets the decoration skip painting until Setup has supplied a term.
            /// </summary>
            public IReadOnlyReactiveProperty<bool> IsInitialized => _isInitialized;

            private int _itemCount;

            private readonly DatePickerCalendarVertical _calendar;
            private readonly Subject<(int Week, int Pos)> _dateSelected = new Subject<(int Week, int Pos)>();
            private readonly ReactiveProperty<bool> _isInitialized = new ReactiveProperty<bool>(false);
            private readonly DayOfWeek _dayOfWeek;
            private readonly ConcurrentDictionary<int, UserWeek> _cache = new ConcurrentDictionary<int, UserWeek>();

            public Adapter(DatePickerCalendarVertical calendar, ILifecycleOwner owner, DayOfWeek dayOfWeek) : base(owner)
            {
                _calendar = calendar;
                HasStableIds = true;
                _dayOfWeek = dayOfWeek;
            }

            public void Setup(UserTerm term, UserDate focusDate)
            {
                Term = term;
                // Rows are whole weeks rounded up; a term with a Count of 30 gives 30 / 7.0 =
                // 4.29, so 5 rows.
                _itemCount = (int)Math.Ceiling(term.Count / 7.0);
                IsFocusMonthEven = (focusDate.Month & 1) == 0;
                _isInitialized.Value = true;
            }

            /// <summary>
            /// Row index times seven days past Term.Start picks a day in that row, and
            /// UserWeek.FromDate expands it to its week. Results are cached by row, and the cache
            /// is emptied once it holds more than 100 entries, which bounds its size while
            /// scrolling.
            /// </summary>
            public UserWeek GetWeek(int index)
            {
                if (_cache.TryGetValue(index, out var userWeek))
                {
                    return userWeek;
                }

                if (100 < _cache.Count)
                {
                    _cache.Clear();
                }

                var userDate = Term.Start.AddDays(index * 7);
                var week = UserWeek.FromDate(userDate, _dayOfWeek);
                _cache[index] = week;
                return week;
            }

            /// <summary>
            /// Row position doubles as the stable id declared in the constructor.
            /// </summary>
            public override long GetItemId(int position) => position;

            /// <summary>
            /// The call without payloads falls through to a full bind of all seven cells.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) => OnBindViewHolder(holder, position, null);

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position, System.Collections.Generic.IList<Java.Lang.Object> payloads)
            {
                var week = GetWeek(position);

                var itemView = (ViewGroup)holder.ItemView;
                var dateTextViews = new []
                {
                    itemView.FindById<TextView>(Resource.Id.calendar_date_first),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_second),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_third),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_fourth),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_fifth),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_sixth),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_seventh)
                };

                // Each payload is an int[] of columns from Redraw, so only those cells are
                // restyled; with no payloads, the whole row is.
                if (payloads?.Count > 0)
                {
                    foreach (var payload in payloads.SelectMany(x => (int[])x))
                    {
                        _calendar.SetCellStyle(dateTextViews[payload], week[payload], IsFocusMonthEven, 5);
                    }
                }
                else
                {
                    for (var i = 0; i < dateTextViews.Length; i++)
                    {
                        _calendar.SetCellStyle(dateTextViews[i], week[i], IsFocusMonthEven, 5);
                    }
                }
            }

            /// <summary>
            /// Click handlers are attached once per holder and read AdapterPosition when clicked,
            /// so a recycled holder reports the row it currently shows.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = new RecyclerViewViewHolder(this, parent, Resource.Layout.item_date_picker_week);
                var itemView = (ViewGroup)holder.ItemView;
                var dateTextViews = new[]
                {
                    itemView.FindById<TextView>(Resource.Id.calendar_date_first),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_second),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_third),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_fourth),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_fifth),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_sixth),
                    itemView.FindById<TextView>(Resource.Id.calendar_date_seventh)
                };

                for (var i = 0; i < 7; i++)
                {
                    var relativeLayout = (RelativeLayout)dateTextViews[i].Parent;
                    // Copying i into pos gives each handler its own column, since all handlers
                    // would otherwise share the single loop variable.
                    var pos = i;
                    relativeLayout.Click += (s, e) => _dateSelected.OnNext((holder.AdapterPosition, pos));
                }

                return holder;
            }
        }

        /// <summary>
        /// Draws behind the rows: a translucent band over the shaded months, with a boundary column
        /// splitting rows that span two months, plus one large month number per month, centred on
        /// that month's block of rows.
        /// </summary>
        private class ItemDecoration : RecyclerView.ItemDecoration
        {
            private readonly DayOfWeek _dayOfWeek;
            private readonly Paint _paint;
            private readonly Paint _rectPaint;
            private readonly Adapter _adapter;
            private readonly LinearLayoutManager _manager;

            public ItemDecoration(DayOfWeek dayOfWeek, Adapter adapter, LinearLayoutManager manager)
            {
                _paint = new Paint
                {
                    TextSize = 160,
                    Color = KnownColors.Gray.ToAndroidColor(),
                    TextAlign = Paint.Align.Center
                };

                _rectPaint = new Paint
                {
                    Color = KnownColors.Gray.ToAndroidColor().SetAlpha(0.5f)
                };
                _rectPaint.SetStyle(Paint.Style.Fill);

                _dayOfWeek = dayOfWeek;
                _adapter = adapter;
                _manager = manager;
            }

            public ItemDecoration(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
            {
                // Returns the first column whose month differs from the week's first day, or -1 if
                // the whole week is in one month; a week starting on the 30th of a 31-day month
                // returns 2.
                int GetBoundaryIndex(UserWeek userWeek)
                {
                    if (userWeek.Term.Start.Month == userWeek.Term.End.Month)
                    {
                        return -1;
                    }

                    for (var i = 1; i < 7; i++)
                    {
                        if (userWeek.Term.Start.Month != userWeek.Term[i].Month)
                        {
                            return i;
                        }
                    }

                    return -1;
                }

                if(!_adapter.IsInitialized.Value)
                {
                    base.OnDraw(c, parent, state);
                    return;
                }

                var firstVisibleItemPosition = _manager.FindFirstVisibleItemPosition();
                var lastVisibleItemPosition = _manager.FindLastVisibleItemPosition();
                var i0 = firstVisibleItemPosition;
                var i1 = lastVisibleItemPosition;
                var lastMonth = -1;
                var rect = new Rect();

                for (var week = i0; week <= i1; week++)
                {
                    var userWeek = _adapter.GetWeek(week);
                    var boundaryIndex = GetBoundaryIndex(userWeek);
                    var evenMonth = (userWeek.Term.Start.Month & 1) == 0 ? !_adapter.IsFocusMonthEven : _adapter.IsFocusMonthEven;
                    // The child index is the row minus the first visible row, so children are
                    // assumed to be in adapter order.
                    var view = ((ViewGroup)parent).GetChildAt(week - firstVisibleItemPosition);
                    parent.GetDecoratedBoundsWithMargins(view, rect);
                    // Top and height are saved now because GetTextBounds below reuses rect for the
                    // text size.
                    var top = rect.Top;
                    var height = rect.Height();
                    
                    // A shaded start month is filled from the left edge up to the boundary, or
                    // across the whole row; otherwise only the part after the boundary, where the
                    // next month begins, gets filled. Integer division runs before the multiply,
                    // so with a Right of 700 and boundary 3 the edge lands at 300.
                    if (evenMonth)
                    {
                        var end = boundaryIndex < 0 ? rect.Right : rect.Right / 7 * boundaryIndex;
                        c.DrawRect(0, rect.Top, end, rect.Bottom, _rectPaint);
                    }
                    else if (0 <= boundaryIndex)
                    {
                        var start = rect.Right / 7 * boundaryIndex;
                        c.DrawRect(start, rect.Top, rect.Right, rect.Bottom, _rectPaint);
                    }

                    // The fourth day decides the row's month, and lastMonth ensures each month's
                    // number is drawn once, from its first visible row.
                    var middleDate = userWeek[3];
                    if (lastMonth != middleDate.Month)
                    {
                        lastMonth = middleDate.Month;
                        var first = middleDate.GetFirstDateOfMonth();
                        var firstWeek = UserWeek.FromDate(first, _dayOfWeek);
                        var lastWeek = UserWeek.FromDate(first.GetLastDateOfMonth(), _dayOfWeek);
                        var text = middleDate.Month.ToString();
                        _paint.GetTextBounds(text, 0, text.Length, rect);
                        // Offsets from this row to the middle of the month's rows. If the month
                        // spans weeks 10 to 14 and this row is week 12, (4 / 2 - 2) * height puts
                        // the text at this row's top plus the text height; seen from week 10, it
                        // lands two rows lower.
                        var positionY = ((lastWeek.WeekNumber - firstWeek.WeekNumber) / 2f - (userWeek.WeekNumber - firstWeek.WeekNumber)) * height + top + rect.Height();
                        c.DrawText(text, parent.Width / 2f, positionY, _paint);
                    }
                }

                base.OnDraw(c, parent, state);
            }
        }
    }
}
