/*
 * Shows a date picker as a horizontal, page-snapping RecyclerView with one item per month of the
 * term, each month a grid of week rows. A click on a cell reaches the adapter's subject as
 * (position, cell index). It is turned into a date, checked through CanSelectDate and, if valid,
 * stored as SelectedDate before the old and new cells are rebound with a payload of cell indexes.
 * A scroll listener keeps the year label on the first visible month, and an item decoration shades
 * the other months' days in the fully visible month. SetUpView must run before months are served,
 * since every index is counted from the adapter's Term.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// 横方向にスクロールする <see cref="DatePickerCalendarBase"/> です。
    /// </summary>
    public class DatePickerCalendarHorizontal : DatePickerCalendarBase
    {
        /// <summary>
        /// Shared with the scroll listener and the item decoration, which read visible positions
        /// from it.
        /// </summary>
        private readonly LinearLayoutManager _layoutManager;
        private readonly Adapter _adapter;
        private readonly RecyclerView _recyclerView;

        /// <summary>
        /// Week start used by the click handler and by Redraw; set only in SetUpView, while the
        /// adapter and decoration keep the value passed to the constructor.
        /// </summary>
        private DayOfWeek _dayOfWeek;

        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="view">ハードコードされた週ビューです。</param>
        public DatePickerCalendarHorizontal(View view, DayOfWeek dayOfWeek)
        {
            _recyclerView = view.FindById<RecyclerView>(Resource.Id.pager);
            _layoutManager = new LinearLayoutManager(view.Context, LinearLayoutManager.Horizontal, false);

            _adapter = new Adapter(this, LifecycleOwner, dayOfWeek);
            _recyclerView.AddItemDecoration(new ItemDecoration(dayOfWeek, _adapter, _layoutManager));
            // With no item animator, partial rebinds from Redraw apply without change animations.
            _recyclerView.SetItemAnimator(null);

            var yearLabel = view.FindById<TextView>(Resource.Id.year);
            _recyclerView.AddOnScrollListener(new ScrollListener(yearLabel, _layoutManager, _adapter));

            var pagerSnapHelper = new PagerSnapHelper();
            // Snapping makes one month page settle in view after each swipe.
            pagerSnapHelper.AttachToRecyclerView(_recyclerView);

            _adapter.DateSelected.SubscribeWeak(x =>
            {
                // The second value is the cell index, row × 7 + column, of the clicked cell.
                var (monthIndex, dayOfMonth) = x;
                var previousDate = SelectedDate;
                var weeks = _adapter.GetMonth(monthIndex).FirstDate.ToWeek(_dayOfWeek);
                // The date is the grid's first shown day plus the cell index: for June 2022 with
                // Sunday as week start the grid begins May 29, so cell 4 gives June 2.
                var newDate = weeks[0].AddDays(dayOfMonth);
                var validateResult = CanSelectDate(newDate);
                if (validateResult == SelectDateValidateResult.Valid)
                {
                    SelectedDate = newDate;
                    Redraw(previousDate, newDate);
                }
                // Emitted for every click, valid or not; SelectedDate and the cells change only on
                // Valid.
                DateSelectedSubject.OnNext((validateResult, newDate));
            }).AddTo(Cleanables);
        }

        /// <inheritdoc />
        public override void SetUpView(Context context, in DatePickerCalendarArgs args)
        {
            base.SetUpView(context, args);

            // Term and item count are set before the adapter is attached, since binding and
            // GetMonthIndex count from Term.Start.
            _adapter.Setup(args.Term);
            _recyclerView.SetAdapter(_adapter);
            _recyclerView.HasFixedSize = true;
            _dayOfWeek = args.DayOfWeek;

            // The scroll is requested on the layout manager before it is attached, so the first
            // layout opens on the focus month instead of the term start.
            ScrollTo(args.FocusDate.GetFirstDateOfMonth());
            _recyclerView.SetLayoutManager(_layoutManager);
        }

        /// <inheritdoc />
        protected override void ScrollTo(UserDate targetDate)
        {
            var monthIndex = _adapter.GetMonthIndex(targetDate);
            _layoutManager.ScrollToPositionWithOffset(monthIndex, 0);
        }

        private UserDate MoveYear(int increment)
        {
            // Starts from the fully visible page; June 2024 with increment 1 becomes June 2025,
            // and if the term ends in September 2024 it is clamped to Term.End, so the pager stops
            // at the last month.
            var monthIndex = _layoutManager.FindFirstCompletelyVisibleItemPosition();
            UserDate dest;
            var month = _adapter.GetMonth(monthIndex);
            month = month.AddYears(increment);
            dest = month.FirstDate;
            if (increment > 0)
            {
                if (_adapter.Term.End < dest)
                {
                    dest = _adapter.Term.End;
                }
            }
            else if (increment < 0)
            {
                if (dest < _adapter.Term.Start)
                {
                    dest = _adapter.Term.Start;
                }
            }

            return dest;
        }

        /// <inheritdoc />
        public override void OnNextYear()
        {
            var dest = MoveYear(1);
            ScrollTo(dest);
        }

        /// <inheritdoc />
        public override void OnPreviousYear()
        {
            var dest = MoveYear(-1);
            ScrollTo(dest);
        }

        /// <inheritdoc />
        protected override void Redraw(UserDate? previousDate, UserDate newDate)
        {
            // The previous date is rebound too so its cell loses the selected style; each date may
            // appear in up to two month pages.
            var updateItems = GetUpdateTargets(newDate);
            if (previousDate != null)
            {
                updateItems = updateItems.Concat(GetUpdateTargets(previousDate.Value));
            }

            // 更新対象のインデックスをまとめる
            var result = updateItems.Distinct().ToLookup(x => x.monthIndex);
            foreach (var r in result)
            {
                // 同じ月の内容変更対象の日付を取り出し
                var updateDays = r.Select(x => x.dayOfMonth).ToArray();
                // The int[] of cell indexes goes as the payload, so binding restyles only those
                // cells instead of the whole month.
                _adapter.NotifyItemChanged(r.Key, updateDays);
            }
        }

        /// <summary>
        /// Returns each (month index, cell index) where the date is drawn: its own month grid and,
        /// when its week crosses a month edge, the neighbouring month's grid that shows the same
        /// week.
        /// </summary>
        private IEnumerable<(int monthIndex, int dayOfMonth)> GetUpdateTargets(UserDate date)
        {
            var monthIndex = _adapter.GetMonthIndex(date);
            // Example with Sunday week start: June 2, 2022 lies in the week May 29 to June 4, so
            // offsetDays is 4 in June's grid, and May's grid, starting May 1, shows it at cell 32
            // (row 4, column 4).
            var weeks = UserWeek.FromDate(date, _dayOfWeek);

            // 月始の日付を週始にした週情報
            var monthHeadWeek = UserWeek.FromDate(date.GetFirstDateOfMonth(), _dayOfWeek);
            // 月始以前の日数
            var offsetDays = date - monthHeadWeek.Term.Start;

            // 表示月に対して始まりに過不足がある場合
            if (weeks.Term.Start.Month != date.Month)
            {
                // 対象日付の先月の同じ日付を週始にした週情報
                var prevMonthWeeks = UserWeek.FromDate(date.AddMonths(-1).GetFirstDateOfMonth(), _dayOfWeek);
                // 対象日付から比較対象の先月の同じ週に、先月の対象日付がどのくらいスライドしているかのオフセット
                var prevMonthOffset = date - prevMonthWeeks.Term.Start;

                // 戻り値に加算減算された月部分のキャッシュ情報も追加
                return new[] { (monthIndex, offsetDays), (monthIndex - 1, prevMonthOffset) };
            }
            // 週末以降
            else if (weeks.Term.End.Month != date.Month)
            {
                // 対象日付の翌月の同じ日付を週始にした週情報
                var nextMonthWeeks = UserWeek.FromDate(date.AddMonths(1).GetFirstDateOfMonth(), _dayOfWeek);
                // 対象日付から比較対象の翌月の同じ週に、翌月の対象日付がどのくらいスライドしているかのオフセット
                var nextMonthOffset = date - nextMonthWeeks.Term.Start;

                // 戻り値に加算減算された月部分のキャッシュ情報も追加
                return new[] { (monthIndex, offsetDays), (monthIndex + 1, nextMonthOffset) };
            }
            else
            {
                // The week lies wholly inside the month, so only one grid shows the date.
                return new[] { (monthIndex, offsetDays) };
            }
        }

        /// <summary>
        /// Serves one item per month of Term, building months on demand into a small cache, and
        /// publishes cell clicks as (adapter position, cell index).
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter
        {
            /// <summary>
            /// Keyed by position; GetMonth clears it once it holds more than 24 entries, so it
            /// never exceeds 25.
            /// </summary>
            private readonly ConcurrentDictionary<int, UserMonth> _cache = new ConcurrentDictionary<int, UserMonth>();
            private readonly Subject<(int monthNum, int dayOfMonth)> _dateSelected = new Subject<(int monthNum, int dayOfMonth)>();
            private readonly DatePickerCalendarHorizontal _calendar;
            private readonly DayOfWeek _dayOfWeek;
            private int _itemCount;

            public UserTerm Term { get; private set; }

            public override int ItemCount => _itemCount;

            public IObservable<(int monthNum, int dayOfMonth)> DateSelected => _dateSelected.AsObservable();

            public Adapter(DatePickerCalendarHorizontal calendar, ILifecycleOwner owner, DayOfWeek dayOfWeek) : base(owner)
            {
                _calendar = calendar;
                // Ids equal positions, which stay steady because each position always maps to the
                // same month of Term.
                HasStableIds = true;
                _dayOfWeek = dayOfWeek;
            }

            public void Setup(UserTerm term)
            {
                Term = term;
                // Counts months inclusively: Start November 2023 and End February 2024 give 12 + 2
                // − 11 + 1 = 4 pages.
                _itemCount = (term.End.Year - term.Start.Year) * 12 + term.End.Month - term.Start.Month + 1;
            }

            public int GetMonthIndex(UserDate targetDate)
            {
                // Zero-based month offset from Term.Start; with that Start, January 2024 gives 2.
                // Dates outside Term give indexes outside the item range, with no clamping here.
                return (targetDate.Year - Term.Start.Year) * 12 + targetDate.Month - Term.Start.Month;
            }

            public UserMonth GetMonth(int index)
            {
                if (_cache.TryGetValue(index, out var cachedUserMonth))
                {
                    return cachedUserMonth;
                }
                else
                {
                    if (24 < _cache.Count)
                    {
                        _cache.Clear();
                    }
                    // Only year and month of the derived date are kept, so the month is right
                    // whatever day Term.Start falls on.
                    var date = Term.Start.AddMonths(index);
                    var userMonth = new UserMonth(date.Year, date.Month);
                    _cache[index] = userMonth;
                    return userMonth;
                }
            }

            public override long GetItemId(int position) => position;

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // A full bind is the payload path with no payloads.
                OnBindViewHolder(holder, position, null);
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
            {
                var date = GetMonth(position).FirstDate;
                var weeks = date.ToWeek(_dayOfWeek);
                var month = date.Month;
                // Even-numbered months get the gray flag, so neighbouring pages alternate.
                var isGray = (month & 1) == 0;
                var viewHolder = (ViewHolder)holder;
                var weekLayouts = viewHolder.GetWeekLayouts();
                // ペイロードがある場合はリフレッシュ対象のみ
                if (payloads?.Count > 0)
                {
                    // Each payload is an int[] of cell indexes from Redraw; cell 32 becomes row 4,
                    // column 4, and cells are grouped by row so each row's views are looked up
                    // once.
                    var updateItem = payloads.SelectMany(x => (int[])x).Select(x => (weekNum: x / 7, dayOfWeek: x % 7)).ToLookup(x => x.weekNum);
                    foreach (var it in updateItem)
                    {
                        var weekLayout = weekLayouts[it.Key];
                        var children = new[] { weekLayout.FindById<TextView>(Resource.Id.sunDay), weekLayout.FindById<TextView>(Resource.Id.monDay), weekLayout.FindById<TextView>(Resource.Id.tueDay), weekLayout.FindById<TextView>(Resource.Id.wedDay), weekLayout.FindById<TextView>(Resource.Id.thuDay), weekLayout.FindById<TextView>(Resource.Id.friDay), weekLayout.FindById<TextView>(Resource.Id.satDay) };
                        // weeks.Add(row) gives that row's dates, indexed by column like the view
                        // array.
                        var weeks2 = weeks.Add(it.Key);
                        foreach (var it2 in it)
                        {
                            var i = it2.dayOfWeek;
                            _calendar.SetCellStyle(children[i], weeks2[i], isGray, holder.ItemViewType);
                        }
                    }
                }
                else
                {
                    for (var week = 0; week < weekLayouts.Length; week++)
                    {
                        var weekLayout = weekLayouts[week];
                        var children = new[] { weekLayout.FindById<TextView>(Resource.Id.sunDay), weekLayout.FindById<TextView>(Resource.Id.monDay), weekLayout.FindById<TextView>(Resource.Id.tueDay), weekLayout.FindById<TextView>(Resource.Id.wedDay), weekLayout.FindById<TextView>(Resource.Id.thuDay), weekLayout.FindById<TextView>(Resource.Id.friDay), weekLayout.FindById<TextView>(Resource.Id.satDay) };
                        var weeks2 = weeks.Add(week);
                        for (int dayOfWeek = 0; dayOfWeek < 7; dayOfWeek++)
                        {
                            _calendar.SetCellStyle(children[dayOfWeek], weeks2[dayOfWeek], isGray, holder.ItemViewType);
                        }
                    }
                }
            }

            /// <summary>
            /// The view type is the month's row count, e.g. 5 for May 2022 with Sunday start (May 1
            /// to June 4), so holders are reused only for months of the same height.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                var month = GetMonth(position);
                var head = UserWeek.FromDate(month.FirstDate, _dayOfWeek);
                var last = UserWeek.FromDate(month.LastDate, _dayOfWeek);
                return last.WeekNumber - head.WeekNumber + 1;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var layout = ViewHolder.Create(this, parent, viewType);
                var weekLayouts = layout.GetWeekLayouts();
                for (int i = 0; i < weekLayouts.Length; i++)
                {
                    var weekLayout = weekLayouts[i];
                    var children = new[] { weekLayout.FindById<TextView>(Resource.Id.sunDay), weekLayout.FindById<TextView>(Resource.Id.monDay), weekLayout.FindById<TextView>(Resource.Id.tueDay), weekLayout.FindById<TextView>(Resource.Id.wedDay), weekLayout.FindById<TextView>(Resource.Id.thuDay), weekLayout.FindById<TextView>(Resource.Id.friDay), weekLayout.FindById<TextView>(Resource.Id.satDay) };

                    for (int j = 0; j < 7; j++)
                    {
                        var parent2 = (RelativeLayout)children[j].Parent;
                        var pos = i * 7 + j;
                        // The cell index is fixed per view, but AdapterPosition is read at click
                        // time, so a recycled holder reports the month it currently shows.
                        parent2.Click += (s, e) => _dateSelected.OnNext((layout.AdapterPosition, pos));
                    }
                }
                return layout;
            }
        }

        private class ViewHolder : RecyclerViewViewHolder
        {
            private readonly int _rowNum;

            private ViewHolder(ILifecycleOwner owner, View itemView, int rowNum) : base(owner, itemView)
            {
                _rowNum = rowNum;
            }

            public static ViewHolder Create(ILifecycleOwner owner, ViewGroup parent, int viewType)
            {
                // 月によって行数が異なるので、全て行は持たないインフレートして不要なものを削除する
                var itemView = (ViewGroup)LayoutInflater.From(parent.Context).Inflate(Resource.Layout.calendar_horizontal, parent, attachToRoot: false);
                // Rows are removed from the bottom: 5 rows drop weeks6, and 4 rows drop both
                // weeks6 and weeks5.
                if (viewType < 6)
                {
                    itemView.RemoveView(itemView.FindViewById<ViewGroup>(Resource.Id.weeks6));
                }
                if (viewType < 5)
                {
                    itemView.RemoveView(itemView.FindViewById<ViewGroup>(Resource.Id.weeks5));
                }
                return new ViewHolder(owner, itemView, viewType);
            }

            public LinearLayout[] GetWeekLayouts()
            {
                var view = (LinearLayout)ItemView;
                LinearLayout[] weekLayouts;
                // The stored row count picks how many week rows exist; any value other than 4 or 5
                // is treated as 6.
                switch (_rowNum)
                {
                    case 4:
                        weekLayouts = new[] { view.FindById<LinearLayout>(Resource.Id.weeks1), view.FindById<LinearLayout>(Resource.Id.weeks2), view.FindById<LinearLayout>(Resource.Id.weeks3), view.FindById<LinearLayout>(Resource.Id.weeks4) };
                        break;
                    case 5:
                        weekLayouts = new[] { view.FindById<LinearLayout>(Resource.Id.weeks1), view.FindById<LinearLayout>(Resource.Id.weeks2), view.FindById<LinearLayout>(Resource.Id.weeks3), view.FindById<LinearLayout>(Resource.Id.weeks4), view.FindById<LinearLayout>(Resource.Id.weeks5) };
                        break;
                    default:
                        weekLayouts = new[] { view.FindById<LinearLayout>(Resource.Id.weeks1), view.FindById<LinearLayout>(Resource.Id.weeks2), view.FindById<LinearLayout>(Resource.Id.weeks3), view.FindById<LinearLayout>(Resource.Id.weeks4), view.FindById<LinearLayout>(Resource.Id.weeks5), view.FindById<LinearLayout>(Resource.Id.weeks6) };
                        break;
                }
                return weekLayouts;
            }
        }

        /// <summary>
        /// Sets the label on every scroll from the first visible page, even a partly visible one,
        /// so it can change before the snap settles.
        /// </summary>
        private class ScrollListener : RecyclerView.OnScrollListener
        {
            private readonly TextView _view;
            private readonly LinearLayoutManager _layoutManager;
            private readonly Adapter _adapter;
            public ScrollListener(TextView view, LinearLayoutManager layoutManager, Adapter adapter)
            {
                _view = view;
                _layoutManager = layoutManager;
                _adapter = adapter;
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);
                var pos = _layoutManager.FindFirstVisibleItemPosition();
                var date = _adapter.GetMonth(pos).FirstDate;
                _view.Text = date.ToYearMonthString();
            }
        }

        private class ItemDecoration : RecyclerView.ItemDecoration
        {
            private readonly DayOfWeek _dayOfWeek;
            private readonly Paint _rectPaint;
            private readonly Adapter _adapter;
            private readonly LinearLayoutManager _manager;

            public ItemDecoration(DayOfWeek dayOfWeek, Adapter adapter, LinearLayoutManager manager)
            {
                _rectPaint = new Paint()
                {
                    Color = KnownColors.Gray.ToAndroidColor().SetAlpha(0.5f),
                };
                _rectPaint.SetStyle(Paint.Style.Fill);
                _dayOfWeek = dayOfWeek;
                _adapter = adapter;
                _manager = manager;
            }

            /// <summary>
            /// Binding constructor for wrapping an existing Java instance; it leaves the paint and
            /// references unset.
            /// </summary>
            public ItemDecoration(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
            {
                // Returns the first column whose month differs from the week's first day, or -1
                // when the whole week lies in one month; for May 29 to June 4, 2022 this is 3.
                int GetBoundaryIndex(UserWeek userWeek)
                {
                    if (userWeek.Term.Start.Month == userWeek.Term.End.Month) return -1;

                    for (var i = 1; i < 7; i++)
                    {
                        if (userWeek.Term.Start.Month != userWeek.Term[i].Month)
                            return i;
                    }
                    return -1;
                }

                // Nothing is shaded while no page is completely visible, as during a swipe between
                // pages.
                var pos = _manager.FindFirstCompletelyVisibleItemPosition();
                if (0 <= pos)
                {
                    var month = _adapter.GetMonth(pos);
                    var headWeeks = UserWeek.FromDate(month.FirstDate, _dayOfWeek);
                    var lastWeeks = UserWeek.FromDate(month.LastDate, _dayOfWeek);
                    // Row offset of the last week from the first, used as the index of the last
                    // row view.
                    var weeks = lastWeeks.WeekNumber - headWeeks.WeekNumber;

                    foreach (var weeks2 in new[] { headWeeks, lastWeeks })
                    {
                        var boundaryIndex = GetBoundaryIndex(weeks2);
                        // Only a first week starting in the previous month counts as head; a last
                        // week always starts inside the month.
                        var isHead = weeks2.Term.Start.Month != month.Month;
                        var container = (ViewGroup)((ViewGroup)parent).GetChildAt(0);
                        var child = container.GetChildAt(isHead ? 0 : weeks);
                        if (child != null)
                        {
                            if (isHead)
                            {
                                // Column width is child.Right / 7 with integer division; a
                                // 1050-pixel row with boundary 3 shades 0 to 450, the three May
                                // days.
                                var right = boundaryIndex < 0 ? child.Right : child.Right / 7 * boundaryIndex;
                                c.DrawRect(0, child.Top, right, child.Bottom, _rectPaint);
                            }
                            else if (0 <= boundaryIndex)
                            {
                                // In a last week, the days from the boundary column to the right
                                // edge belong to the next month.
                                var left = child.Right / 7 * boundaryIndex;
                                c.DrawRect(left, child.Top, child.Right, child.Bottom, _rectPaint);
                            }
                        }
                    }
                }
                // Shading is drawn in OnDraw, which RecyclerView runs before drawing the item
                // views, so it lies behind the cells.
                base.OnDraw(c, parent, state);
            }
        }
    }
}
