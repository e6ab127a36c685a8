/*
 * An Android view that draws one page of a multi-day timeline calendar. It shows date headings
 * with an optional rokuyo row, a per-day strip, per-day timeline columns, all-day bands, timed
 * items, overflow badges and a current-time marker. Initialize must run first: it sets Term and
 * PageInfo and builds one column per date, tagged with that date's DayNumber. The later Update
 * methods find those columns by tag and size children from the static PageWidth. Taps and long
 * presses come out through ShowDetailsRequested and ItemCreationRequested, and every subscription
 * and touch handler is held in one composite that Clean clears and Cleanup disposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views
{
    public class TimelineCalendarPage : LinearLayout, ICleanable
    {
        /// <summary>
        /// Read from resources on first use. It is the narrowest width one side-by-side lane of
        /// timed items may get, which caps how many lanes fit in a day column.
        /// </summary>
        private static readonly Lazy<int> _bandMinWidth =
            new Lazy<int>(() => Application.Context.Resources.GetDimensionPixelSize(Resource.Dimension.CalendarBandMinWidth));
        /// <summary>
        /// Index 0 holds the nine-plus icon and indices 1 to 9 hold the digit icons, so an overflow
        /// count of 1 to 9 indexes its own icon. Being static, these drawables are shared by every
        /// page.
        /// </summary>
        private static readonly Lazy<IReadOnlyList<Drawable>> _manyEventDrawables =
            new Lazy<IReadOnlyList<Drawable>>(() =>
                new[]
                    {
                        Resource.Drawable.ic_numeric_9_plus_circle_24, Resource.Drawable.ic_numeric_1_circle_24,
                        Resource.Drawable.ic_numeric_2_circle_24, Resource.Drawable.ic_numeric_3_circle_24,
                        Resource.Drawable.ic_numeric_4_circle_24, Resource.Drawable.ic_numeric_5_circle_24,
                        Resource.Drawable.ic_numeric_6_circle_24, Resource.Drawable.ic_numeric_7_circle_24,
                        Resource.Drawable.ic_numeric_8_circle_24, Resource.Drawable.ic_numeric_9_circle_24,
                    }
                    .ConvertAll(x => Application.Context.GetDrawable(x)));

        /// <summary>
        /// The most all-day band rows shown; any events beyond this count are reported by the
        /// overflow badge instead.
        /// </summary>
        private const int _maxVisibleBandCount = 4;

        /// <summary>
        /// Collects subscriptions and touch registrations made by Initialize and the Update
        /// methods, so Clean can release them all before the page is rebuilt.
        /// </summary>
        private readonly CompositeCleanable _cleanables = new CompositeCleanable();
        private readonly Subject<ICalendarItem> _showDetailsRequested = new Subject<ICalendarItem>();
        /// <summary>
        /// The time is null for requests from the date strip or an all-day band, and set for
        /// requests from the timeline.
        /// </summary>
        private readonly Subject<(UserDate, UserTime?)> _itemCreationRequested = new Subject<(UserDate, UserTime?)>();
        /// <summary>
        /// Set to true at the end of Initialize and back to false by Clean.
        /// </summary>
        private readonly ReactiveProperty<bool> _composed = new ReactiveProperty<bool>();

        /// <summary>
        /// A process-wide cache where zero means not yet computed. UpdateIndication reads this
        /// field directly, so it sees zero until the PageWidth property has been evaluated at least
        /// once.
        /// </summary>
        private static int _pageWidth;

        /// <summary>
        /// Computed once, from the display's real width in pixels minus the timeline area's parent
        /// padding, and never refreshed after that.
        /// </summary>
        private static int PageWidth
        {
            get
            {
                if (_pageWidth == 0)
                {
                    var context = Application.Context;
                    var windowManager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                    var point = new DisplayMetrics();
                    windowManager.DefaultDisplay.GetRealMetrics(point);
                    _pageWidth = point.WidthPixels - context.Resources.GetDimensionPixelSize(Resource.Dimension.CalendarTimelineAreaParentPadding);
                    return _pageWidth;
                }
                else
                {
                    return _pageWidth;
                }
            }
        }

        public IObservable<ICalendarItem> ShowDetailsRequested => _showDetailsRequested;

        public IObservable<(UserDate Date, UserTime? Time)> ItemCreationRequested => _itemCreationRequested;

        /// <summary>
        /// Term must already be set. Example: PageWidth 1000, a 7-day term and a minimum band width
        /// of 40 give 1000 / 7 / 40 ≈ 3.57, floored to 3 lanes per day.
        /// </summary>
        public int LineCountLimitInTimeline => (int) Math.Floor((double) PageWidth / Term.Count / _bandMinWidth.Value);

        /// <summary>
        /// Holds no real value until Initialize assigns it.
        /// </summary>
        public TimelineCalendarPageInfo PageInfo { get; private set; } = default!;

        public UserTerm Term { get; private set; } = default!;

        /// <summary>
        /// Each scroll event's ScrollY is converted into a position relative to the scroll view.
        /// </summary>
        public IReadOnlyReactiveProperty<NormalizedScrollPosition> TimelineScrollPosition { get; }

        private LinearLayout CellAreaColumnsLayout { get; }

        private ReportingScrollView TimelineScrollView { get; }

        public IReadOnlyReactiveProperty<bool> Composed => _composed;

        public TimelineCalendarPage(Context context) : this(context, null)
        {
        }

        public TimelineCalendarPage(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Attribute.timelineCalendarPageStyle)
        {
        }

        public TimelineCalendarPage(Context context, IAttributeSet attrs, [AttrRes] int defStyleAttr) : this(context, attrs, defStyleAttr, Resource.Style.TimelineCalendarPage)
        {
        }

        /// <summary>
        /// The layout is inflated straight into this view, so the scroll view and the column
        /// container can be looked up right away and the scroll position stream wired up once for
        /// the page's lifetime.
        /// </summary>
        public TimelineCalendarPage(Context context, IAttributeSet attrs, [AttrRes]int defStyleAttr, [StyleRes] int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var inflater = LayoutInflater.From(context);
            inflater.Inflate(Resource.Layout.timeline_page, this, true);

            TimelineScrollView = this.FindById<ReportingScrollView>(Resource.Id.timeline);
            CellAreaColumnsLayout = this.FindById<LinearLayout>(Resource.Id.cellAreaColumns);

            TimelineScrollPosition = TimelineScrollView.OnScrolled
                .Select(x => NormalizedScrollPositionHelper.GetNormalizedScrollPosition(TimelineScrollView, x.ScrollY))
                .ToReadOnlyReactiveProperty();
        }

        /// <summary>
        /// Runs Clean first to reset the views and the composed flag, then disposes the composite.
        /// Clean on its own only clears the composite, so the page can be initialized again.
        /// </summary>
        public void Cleanup()
        {
            Clean();
            _cleanables.Dispose();
        }

        /// <summary>
        /// Hides the current-time marker, releases every registered handler and subscription, and
        /// marks the page as not composed. FindViewById may return null, hence the check.
        /// </summary>
        public void Clean()
        {
            var currentTimeIndicatorLayout = FindViewById<FrameLayout>(Resource.Id.currentTimeIndicatorLayout);
            if (currentTimeIndicatorLayout != null)
            {
                currentTimeIndicatorLayout.Visibility = ViewStates.Gone;
            }

            _cleanables.Clear();
            _composed.Value = false;
        }

        /// <summary>
        /// Rebuilds every per-date view for the given page. Calling Clean first stops handlers from
        /// an earlier Initialize from piling up alongside the new ones.
        /// </summary>
        public void Initialize(TimelineCalendarPageInfo pageInfo)
        {
            Clean();

            PageInfo = pageInfo;
            Term = pageInfo.GetTerm();

            var dateHeadingDateLayout = this.FindById<LinearLayout>(Resource.Id.dateHeadingDateLayout);
            var dateHeadingRokuYobiLayout = this.FindById<LinearLayout>(Resource.Id.dateHeadingRokuYobiLayout);
            var timelineColumnRangeLayout = this.FindById<LinearLayout>(Resource.Id.timelineColumnRangeLayout);
            var cellAreaColumnsLayout = this.FindById<LinearLayout>(Resource.Id.cellAreaColumns);

            // Only a one-day term gets right padding on the heading rows, equal to the timeline
            // area's parent padding; multi-day terms get none.
            var padding = Term.Count == 1 ? Resources.GetDimensionPixelSize(Resource.Dimension.CalendarTimelineAreaParentPadding) : 0;
            dateHeadingDateLayout.SetPadding(0, 0, padding, 0);
            dateHeadingRokuYobiLayout.SetPadding(0, 0, padding, 0);

            // Read once here; the subscription at the end of this method rebuilds the page
            // whenever this preference changes.
            var showRokuyo = GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo.Value;

            // Emptying all four rows means a repeated Initialize never shows duplicate cells.
            dateHeadingDateLayout.RemoveAllViews();
            dateHeadingRokuYobiLayout.RemoveAllViews();
            timelineColumnRangeLayout.RemoveAllViews();
            cellAreaColumnsLayout.RemoveAllViews();

            dateHeadingRokuYobiLayout.Visibility = showRokuyo.ToViewState();

            // Each date adds one cell to the heading, strip and timeline rows in term order. Width
            // 0 with weight 1 gives every date an equal share of the row.
            foreach (var date in Term)
            {
                var cellLayoutParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 };

                // Date Heading
                var dateHeadingDateCell = new TextView(Context)
                {
                    Text = $"{date.Day}({date.DayOfWeek.ToShortName()})",
                    Gravity = GravityFlags.Center
                };
                dateHeadingDateCell.SetTextAppearance(Resource.Style.CalendarDateHeadingDateCellTextAppearance);
                dateHeadingDateCell.SetTextColor(date.GetAndroidColor(KnownColors.SecondaryBlack.ToAndroidColor()));
                dateHeadingDateLayout.AddView(dateHeadingDateCell, cellLayoutParams);

                if (showRokuyo)
                {
                    var dateHeadingRokuYobiCell = new TextView(Context) { Text = date.GetRokuyo().ToName(), Gravity = GravityFlags.Center };
                    dateHeadingRokuYobiCell.SetTextAppearance(Resource.Style.CalendarDateHeadingRokuyoCellTextAppearance);
                    dateHeadingRokuYobiLayout.AddView(dateHeadingRokuYobiCell, cellLayoutParams);
                }
                else
                {
                    // With rokuyo hidden, the row is already set to Gone and is emptied again on
                    // each date.
                    dateHeadingRokuYobiLayout.RemoveAllViews();
                }

                // Time Line Range
                var timelineColumn = new FrameLayout(Context)
                {
                    Tag = date.DayNumber,
                    Background = Resources.GetDrawable(Resource.Drawable.border_top_bottom_with_line, null),
                    BackgroundTintMode = PorterDuff.Mode.DstOver
                };
                // The strip cell is tagged with the DayNumber so FindDateRangeCellByDate can find
                // it. A long press here asks to create an item for the whole date with no time,
                // and the touch event is ignored.
                RegisterGestureDetector(timelineColumn, _ => { _itemCreationRequested.OnNext((date, null)); }).AddTo(_cleanables);
                timelineColumnRangeLayout.AddView(timelineColumn, cellLayoutParams);

                // Time Line
                var timelineColumnLayout = new FrameLayout(Context)
                {
                    Tag = date.DayNumber,
                    Background = Resources.GetDrawable(Resource.Drawable.border_left_right_in_gray, null),
                    BackgroundTintMode = PorterDuff.Mode.DstOver
                };
                // Also tagged by DayNumber, which is how UpdateTimeline and
                // FindTimelineColumnByDate find it. A long press maps the touch Y to a fraction of
                // the column height, clamped to 0..1; for example, Y 600 in a 2400-pixel column
                // gives 0.25. That fraction becomes a date-time on this date, and a null event is
                // ignored.
                RegisterGestureDetector(timelineColumnLayout, e =>
                    {
                        if (e == null)
                        {
                            return;
                        }

                        var dateTime = new NormalizedScrollPosition(Math.Max(0, Math.Min(e.GetY() / timelineColumnLayout.Height, 1))).ToUserDateTime(date);
                        _itemCreationRequested.OnNext((dateTime.Date, dateTime.TimeOfDay));
                    })
                    .AddTo(_cleanables);
                CellAreaColumnsLayout.AddView(timelineColumnLayout, cellLayoutParams);
            }

            // The subscription is added to _cleanables, so the nested Initialize call's Clean
            // drops it before a new one is registered.
            GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo
                .SkipLatestValueOnSubscribe()
                .SubscribeWeakWithLogging(_ => Initialize(pageInfo))
                .AddTo(_cleanables);

            // Set last, so observers see true only once every column and handler exists.
            _composed.Value = true;
        }

        /// <summary>
        /// Tints today's strip cell and timeline column with the theme's main color at 5% alpha and
        /// sets every other date to transparent. A tint is reassigned only if its default color
        /// differs, and the current-time marker is then placed or hidden.
        /// </summary>
        public void UpdateIndication(UserDateTime now)
        {
            var currentDayOfWeekBackgroundColor = ThemeHelper.GetGarvivikTheme(Context).MainColor.ToAndroidColor().SetAlpha(.05f);

            foreach (var date in Term)
            {
                var backgroundColor = date == now.Date ? currentDayOfWeekBackgroundColor : Color.Transparent;

                var dateRangeCell = FindDateRangeCellByDate(date);
                if (dateRangeCell != null && dateRangeCell.BackgroundTintList?.DefaultColor != backgroundColor)
                {
                    dateRangeCell.BackgroundTintList = ColorStateList.ValueOf(backgroundColor);
                }

                var timelineColumn = FindTimelineColumnByDate(date);
                if (timelineColumn != null && timelineColumn.BackgroundTintList?.DefaultColor != backgroundColor)
                {
                    timelineColumn.BackgroundTintList = ColorStateList.ValueOf(backgroundColor);
                }
            }

            var currentTimeIndicatorLayout = this.FindById<FrameLayout>(Resource.Id.currentTimeIndicatorLayout);
            var height = CellAreaColumnsLayout.Height;
            // The marker stays hidden when today falls outside the term or the columns have not
            // been measured yet (height 0).
            if (Term.Contains(now.Date) && height > 0)
            {
                // Integer division, for example 1000 / 7 = 142. The marker spans one day's width
                // and is shifted right by that width times today's index in the term.
                var cellWidth = _pageWidth / Term.Count;
                // The marker's height is its background's intrinsic height. The top margin takes
                // half of it away, so the marker sits centred on the current time's position
                // within the column height.
                var dotHeightHalf = currentTimeIndicatorLayout.Background.IntrinsicHeight;
                currentTimeIndicatorLayout.Visibility = ViewStates.Visible;
                currentTimeIndicatorLayout.LayoutParameters = new FrameLayout.LayoutParams(cellWidth, dotHeightHalf)
                {
                    LeftMargin = cellWidth * Term.IndexOf(now.Date),
                    TopMargin = height * now.GetFromDateTime(now.Date) - dotHeightHalf / 2,
                };
            }
            else
            {
                currentTimeIndicatorLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Clears the band area and places each band that fits in the visible rows. Clearing also
        /// removes the overflow badges, so UpdateAlldayEventCountIndicator has to run after this
        /// method.
        /// </summary>
        public void UpdateAllday(IReadOnlyList<CalendarBand> bands, int maxAlldayBandStep)
        {
            var bandLayout = this.FindById<FrameLayout>(Resource.Id.calendarBandLayout);
            bandLayout.RemoveAllViews();

            var cellWidth = PageWidth / Term.Count;

            if (bands.Any())
            {
                var rowCount = GetAlldayRowCount(maxAlldayBandStep);

                foreach (var band in bands.Where(x => x.Step < rowCount))
                {
                    // Day offsets from the term start, with both ends included. Example: the term
                    // starts on day 100 and a band runs from day 101 to 103, giving posStart 1,
                    // posEnd 3 and posLength 3. The band is then three cells wide and sits one
                    // cell from the left.
                    var posStart = band.Start.Date.DayNumber - Term.Start.DayNumber;
                    var posEnd = band.End.Date.DayNumber - Term.Start.DayNumber;
                    var posLength = posEnd - posStart + 1;

                    var iconType = band.Type switch
                    {
                        CalendarBandType.Schedule => CalendarItemCell.TitleIconType.None,
                        CalendarBandType.IncompletedTask => CalendarItemCell.TitleIconType.TaskUnchecked,
                        CalendarBandType.FinishedTask => CalendarItemCell.TitleIconType.TaskChecked,
                        _ => CalendarItemCell.TitleIconType.None,
                    };
                    var bandWidth = cellWidth * posLength;
                    var cellView = new CalendarItemCell(Context)
                    {
                        Title = band.Text,
                        Color = band.Color,
                        Appearance = CalendarEventAppearance.BackgroundColored,
                        TitleIcon = iconType,
                        IsSingleLine = true,
                        PreferredWidth = bandWidth,
                    };
                    cellView.Update();

                    cellView.SingleTapUp
                        .SubscribeWeakWithLogging(_ => _showDetailsRequested.OnNext(band.BaseItem))
                        .AddTo(_cleanables);
                    // Turns the press X into a day inside the band. For example, a 426-pixel band
                    // spanning 3 days gives 142 pixels per day, so X 300 becomes 2 and the request
                    // is for the band's start date plus 2 days.
                    cellView.LongPress
                        .SubscribeWeakWithLogging(x => _itemCreationRequested.OnNext((band.Start.Date.AddDays((int) (x.GetX() / (cellView.Width / (float) posLength))), null)))
                        .AddTo(_cleanables);

                    // The row index times the band height stacks the bands downward, starting
                    // below the date heading height.
                    var layoutParams = new FrameLayout.LayoutParams(bandWidth, (int) cellView.AlldayBandHeight)
                    {
                        LeftMargin = cellWidth * posStart,
                        TopMargin = (int) cellView.AlldayBandHeight * band.Step + Resources.GetDimensionPixelSize(Resource.Dimension.CalendarBandDateHeight),
                    };
                    bandLayout.AddView(cellView, layoutParams);
                }
            }
        }

        /// <summary>
        /// Replaces every child of the date's timeline column. Items whose lane index reaches
        /// LineCountLimitInTimeline are dropped, and lane widths are worked out from the column's
        /// current measured size.
        /// </summary>
        public void UpdateTimeline(UserDate date, IEnumerable<ICalendarTimelineItem> items)
        {
            var timelineColumnLayout = (FrameLayout) CellAreaColumnsLayout.FindViewWithTag(date.DayNumber);
            timelineColumnLayout.RemoveAllViews();
            var lineCountLimitInTimeline = LineCountLimitInTimeline;

            foreach (var item in items.Where(x => x.ItemPosition < lineCountLimitInTimeline))
            {
                var itemCountInColumn = Math.Min(item.LineCount, lineCountLimitInTimeline);
                // The width of one lane. Example: a 142-pixel column with LineCount 5 and a limit
                // of 3 gives 142 / 3 ≈ 47.33. An item with ItemWidth 1 is 47 pixels wide, and at
                // ItemPosition 2 its left margin is 94.
                var itemHeightUnit = timelineColumnLayout.Width / (double) itemCountInColumn;
                var itemWidth = (int) Math.Floor(itemHeightUnit * item.ItemWidth);
                // The duration's share of a 24-hour day. Example: a 2400-pixel column and 90
                // minutes give 2400 * 90 / 60 / 24 = 150 pixels.
                var itemHeight = timelineColumnLayout.Height * item.TotalMinutes / 60 / 24;

                var cellView = new CalendarItemCell(Context)
                {
                    Title = item.Text,
                    Color = item.Color,
                    Appearance = CalendarEventAppearance.BackgroundColored,
                    TitleIcon = item.Type switch
                    {
                        CalendarTimelineItemType.Schedule => CalendarItemCell.TitleIconType.None,
                        CalendarTimelineItemType.IncompletedTask => CalendarItemCell.TitleIconType.TaskUnchecked,
                        CalendarTimelineItemType.FinishedTask => CalendarItemCell.TitleIconType.TaskChecked,

                        _ => CalendarItemCell.TitleIconType.None
                    },
                    IsSingleLine = false,
                    PreferredWidth = itemWidth,
                    PreferredHeight = itemHeight,
                };
                cellView.Update();
                cellView.SingleTapUp
                    .SubscribeWeakWithLogging(_ => _showDetailsRequested.OnNext(item.Source))
                    .AddTo(_cleanables);
                cellView.LongPress
                    .SubscribeWeakWithLogging(x =>
                        {
                            // Adding the cell's Top turns the touch Y into column coordinates, so
                            // it can go through the same clamped mapping as a long press on the
                            // empty column.
                            var ypos = x.GetY() + cellView.Top;
                            var dateTime = new NormalizedScrollPosition(Math.Max(0, Math.Min(ypos / timelineColumnLayout.Height, 1))).ToUserDateTime(date);
                            _itemCreationRequested.OnNext((dateTime.Date, dateTime.TimeOfDay));
                        })
                    .AddTo(_cleanables);

                var layoutParams = new FrameLayout.LayoutParams(itemWidth, itemHeight)
                {
                    LeftMargin = (int) Math.Floor(itemHeightUnit * item.ItemPosition),
                    TopMargin = timelineColumnLayout.Height * item.Start.GetFromDateTime(date),
                };
                timelineColumnLayout.AddView(cellView, layoutParams);
            }
        }

        /// <summary>
        /// Draws a count badge when a date has more events than the visible band rows. Example: 7
        /// events give 3 and the digit-3 icon, while 14 events give 10, which uses the nine-plus
        /// icon at index 0.
        /// </summary>
        public void UpdateAlldayEventCountIndicator(UserDate date, int eventCount)
        {
            var manyEventCount = eventCount - _maxVisibleBandCount;
            if (manyEventCount > 0)
            {
                var drawable = _manyEventDrawables.Value[manyEventCount > 9 ? 0 : manyEventCount];

                var v = new View(Context) { Background = drawable };
                var bandLayout = this.FindById<FrameLayout>(Resource.Id.calendarBandLayout);
                var cellWidth = PageWidth / Term.Count;
                var index = Term.IndexOf(date);
                // The badge sits against the right edge of the date's cell. Its bottom lines up
                // with the end of the fourth band row plus the date height and band margin.
                bandLayout.AddView(v,
                    new FrameLayout.LayoutParams(drawable.IntrinsicWidth, drawable.IntrinsicHeight)
                    {
                        LeftMargin = cellWidth * (index + 1) - drawable.IntrinsicWidth,
                        TopMargin =
                            CalendarItemCell.GetAlldayBandHeight() * _maxVisibleBandCount + Resources.GetDimensionPixelSize(Resource.Dimension.CalendarBandDateHeight)
                            + Resources.GetDimensionPixelSize(Resource.Dimension.CalendarBandMargin) - drawable.IntrinsicHeight,
                    });
            }
        }

        /// <summary>
        /// Setting LayoutParameters again is what makes the container pick up the new height and
        /// lay itself out again.
        /// </summary>
        public void SetBandAreaHeight(int height)
        {
            var container = this.FindById<View>(Resource.Id.bandAreaContainer);
            var layoutParams = container.LayoutParameters;
            layoutParams.Height = height;
            container.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Posted to the scroll view's queue so it runs after layout, when the view has a size. It
        /// scrolls to the current time, after TrimMinutes, less an offset dimension, and never to a
        /// position below 1.
        /// </summary>
        public void SetScrollPosition(UserDateTime now)
        {
            TimelineScrollView.Post(() =>
                {
                    var y = Math.Max(1, NormalizedScrollPositionHelper.DenormalizeWithHeading(now.Date.Add(now.TimeOfDay.TrimMinutes()).GetFromDateTime(now.Date), TimelineScrollView) - Resources.GetDimensionPixelSize(Resource.Dimension.CalendarCurrentTimeIndicatorOffset));
                    this.TimelineScrollView.ScrollTo(0, y);
                }
            );
        }

        /// <summary>
        /// Scrolls at once when the view has a height; otherwise it waits for a posted call,
        /// because converting the position needs the measured view.
        /// </summary>
        public void SetScrollPosition(NormalizedScrollPosition y)
        {
            if (TimelineScrollView.Height == 0)
            {
                TimelineScrollView.Post(SetScrollPositionInternal);
            }
            else
            {
                SetScrollPositionInternal();
            }

            void SetScrollPositionInternal()
            {
                var yPosition = y.Denormalize(TimelineScrollView);
                if (Math.Abs(yPosition - TimelineScrollView.ScrollY) < 2)
                {
                    // Skip if the scroll distance is very short
                    return;
                }

                TimelineScrollView.ScrollTo(0, yPosition);
            }
        }

        /// <summary>
        /// Always between 2 and the visible maximum: band steps 0 and 1 give 2 rows, step 2 gives
        /// 3, and step 5 or higher gives 4.
        /// </summary>
        public static int GetAlldayRowCount(int maxBandStep)
        {
            return Math.Max(2, Math.Min(maxBandStep + 1, _maxVisibleBandCount));
        }

        /// <summary>
        /// Searches only the timeline column container. The strip cells carry the same tags but
        /// live in another parent, and a missing tag or wrong type gives null.
        /// </summary>
        private FrameLayout? FindTimelineColumnByDate(UserDate date)
        {
            return CellAreaColumnsLayout.FindViewWithTag(date.DayNumber) as FrameLayout;
        }

        /// <summary>
        /// Searches only the date strip row, so a strip cell and a timeline column with the same
        /// DayNumber tag are never mixed up.
        /// </summary>
        private FrameLayout? FindDateRangeCellByDate(UserDate date)
        {
            return this.FindById<LinearLayout>(Resource.Id.timelineColumnRangeLayout).FindViewWithTag(date.DayNumber) as FrameLayout;
        }

        /// <summary>
        /// Sends this view's touch events to a gesture detector and marks each one handled as the
        /// detector reports. The returned disposable detaches the handler, which is why callers add
        /// it to _cleanables.
        /// </summary>
        private IDisposable RegisterGestureDetector(View view, Action<MotionEvent?> onLongPress)
        {
            var gestureDetector = new GestureDetector(Context, new GestureListener(onLongPress));

            EventHandler<View.TouchEventArgs> handler = (sender, e) =>
                {
                    e.Handled = gestureDetector.OnTouchEvent(e.Event);
                };
            view.Touch += handler;
            return Disposable.Create(() => view.Touch -= handler);
        }

        private class GestureListener : GestureDetector.SimpleOnGestureListener
        {
            private readonly Action<MotionEvent?> _onLongPress;

            public GestureListener([NotNull] Action<MotionEvent?> onOnLongPress)
            {
                _onLongPress = onOnLongPress;
            }

            /// <summary>
            /// Returning true on down lets the detector claim the gesture, so the view keeps
            /// getting the later events needed to detect a long press.
            /// </summary>
            public override bool OnDown(MotionEvent e)
            {
                return true;
            }

            public override void OnLongPress(MotionEvent e)
            {
                _onLongPress(e);
            }
        }
    }
}
