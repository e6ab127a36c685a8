/*
 * Draws the day numbers of a calendar month by month, keeping one cached renderer per month and
 * dropping cached months when the user's date changes. Prepare fills the cache ahead of drawing,
 * and DrawMonth fills any missing entries and renders them. Both use the same GetOrAdd factory, so
 * calling them in either order yields the same entry. Each month renderer holds one DateRenderer
 * per date of the month's term, optionally wrapped in a render node laid out over the month's
 * bounding rectangle. Paints and margins come from one DateParameters built on a background task,
 * which both methods block on through its Result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Client.Reactive.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public class DateAdornerLayer: MonthlyAdornerLayerBase
    {
        /// <summary>
        /// When set, every month other than this one is built with faded text; when null, no month
        /// is faded.
        /// </summary>
        private readonly UserMonth? _targetMonth;
        /// <summary>
        /// Started in the constructor so the TextView-based paint setup runs off the constructing
        /// thread; Prepare and DrawMonth wait on Result the first time they build a renderer.
        /// </summary>
        private readonly Task<DateParameters> _parametersTask;

        /// <summary>
        /// A renderer keeps the "today" and head weekday it was built with, so it changes only
        /// after it is removed here on a date change or cleared by ClearCache.
        /// </summary>
        private readonly ConcurrentDictionary<UserMonth, MonthlyDateRenderer> _renderersCache =
            new ConcurrentDictionary<UserMonth, MonthlyDateRenderer>();

        public DateAdornerLayer(ICalendarAdornerLayerSurface layerSurface,
            IAdornerSizeProvider sizeProvider,
            UserMonth? targetMonth,
            int drawingExtraMonth,
            int preparingExtraMonths,
            int updateWeekOffset)
            : base(layerSurface, sizeProvider, drawingExtraMonth, preparingExtraMonths, updateWeekOffset)
        {
            _targetMonth = targetMonth;
            _parametersTask = Task.Run(() => new DateParameters(sizeProvider));
        }

        protected override IDisposable RegisterListenersCore()
        {
            // The starting value lets the first DateChanged be paired with the date seen at
            // subscription, so every pair has a previous and a current date.
            return GarvivikApplication.Current.Clock.DateChanged
                .Select(x => x.UserDate)
                .StartWith(GarvivikApplication.Current.Clock.Now().UserDate)
                .Pairwise()
                .SubscribeWeakOnOriginalThread(x =>
                {
                    var previousMonth = x.Previous.ToMonth();
                    var currentMonth = x.Current.ToMonth();

                    // The old today marker sits in the previous month's renderer and the new one
                    // in the current month's, so both are evicted. Example: Jan 31 to Feb 1
                    // removes January and February; Jan 5 to Jan 6 removes only January.
                    _renderersCache.TryRemove(previousMonth, out var removed);
                    if (previousMonth != currentMonth)
                    {
                        _renderersCache.TryRemove(currentMonth, out removed);
                    }

                    // Evicted months are rebuilt with the new today the next time DrawMonth
                    // reaches them.
                    RequestRedraw(true);
                });
        }

        protected override void ClearCache()
        {
            _renderersCache.Clear();
        }

        protected override void Prepare(ImmutableSortedSet<UserMonth> months)
        {
            var today = GarvivikApplication.Current.Clock.Now().UserDate;
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

            foreach (var month in months)
            {
                // Existing entries are left as they are, so this only warms the cache for months
                // not yet built.
                _renderersCache.GetOrAdd(month,
                    x => new MonthlyDateRenderer(month,
                        today,
                        _targetMonth.HasValue && _targetMonth.Value != month,
                        headDayOfWeek,
                        SizeProvider,
                        _parametersTask.Result,
                        RenderNodeEnabled));
            }
        }

        protected override void DrawMonth(Canvas canvas, ImmutableSortedSet<UserMonth> months)
        {
            var today = GarvivikApplication.Current.Clock.Now().UserDate;
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

            foreach (var month in months)
            {
                var renderer = _renderersCache.GetOrAdd(month,
                    x => new MonthlyDateRenderer(month,
                        today,
                        _targetMonth.HasValue && _targetMonth.Value != month,
                        headDayOfWeek,
                        SizeProvider,
                        _parametersTask.Result,
                        RenderNodeEnabled));

                renderer.Render(canvas);
            }
        }

        /// <summary>
        /// Converts the touch location to a date; a single tap yields a selection event, LogTap an
        /// item creation event, and every other input null.
        /// </summary>
        public override ICalendarAdornerEvent GetEventOrNull(AdornerInputType inputType, AdornerLocation location)
        {
            var date = SizeProvider.GetDate(location);

            switch (inputType)
            {
                case AdornerInputType.SingleTap:
                    return new DateSelectionEvent(date);

                case AdornerInputType.LogTap:
                    return new ItemCreationEvent(date);

                default:
                    return null;
            }
        }

        private class MonthlyDateRenderer: IRenderer
        {
            private readonly IRenderer _renderer;

            public MonthlyDateRenderer(UserMonth month,
                UserDate today,
                bool isAnotherMonth,
                DayOfWeek headDayOfWeek,
                IAdornerSizeProvider sizeProvider,
                DateParameters parameters,
                bool renderNodeEnabled)
            {
                // With render nodes, date cells are placed relative to the month's top-left corner
                // and the node covers the month's rect; otherwise a zero offset keeps the cells at
                // their view coordinates.
                if (renderNodeEnabled)
                {
                    var rect = GetRect(month, sizeProvider, headDayOfWeek);
                    var offset = new AdornerLocation(rect.Left, rect.Top);
                    var renderers = GetDateRenderers(offset, month, today, isAnotherMonth, sizeProvider, parameters);
                    var renderer = new CompositeRenderer(renderers);
                    _renderer = RenderNodeRenderer.Create(renderer, rect);
                }
                else
                {
                    var renderers = GetDateRenderers(AdornerLocation.Zero, month, today, isAnotherMonth, sizeProvider, parameters);
                    _renderer = new CompositeRenderer(renderers);
                }
            }

            public void Render(Canvas canvas)
            {
                _renderer.Render(canvas);
            }

            /// <summary>
            /// Spans the full rows the month occupies: left and top come from the first day of the
            /// week holding the 1st, right from that week's seventh day, bottom from the last
            /// date's row. If the 1st falls midweek, the left edge still comes from the first
            /// weekday column.
            /// </summary>
            private static AdornerRect GetRect(UserMonth month, IAdornerSizeProvider sizeProvider, DayOfWeek headDayOfWeek)
            {
                var firstBoundedWeek = month.FirstDate.ToWeek(headDayOfWeek);

                var firstBoundedDateRect = sizeProvider.GetRect(firstBoundedWeek.BeginningDayOfWeek);
                var top = firstBoundedDateRect.Top;
                var left = firstBoundedDateRect.Left;

                var bottom = sizeProvider.GetRect(month.LastDate).Bottom;

                var lastBoundedWeekRect = sizeProvider.GetRect(firstBoundedWeek[6]);
                var right = lastBoundedWeekRect.Right;

                return AdornerRect.FromLTRB(left, top, right, bottom);
            }

            private static IReadOnlyList<DateRenderer> GetDateRenderers(AdornerLocation offset,
                UserMonth month,
                UserDate today,
                bool isAnotherMonth,
                IAdornerSizeProvider sizeProvider,
                DateParameters parameters)
            {
                var term = month.Term;
                var renderers = new DateRenderer[term.Count];
                for (var i = 0; i < month.Term.Count; i++)
                {
                    var date = month.Term[i];
                    var rect = sizeProvider.GetRect(date);
                    // Subtracting the offset turns view coordinates into node-local ones; with
                    // AdornerLocation.Zero the rect is unchanged.
                    var rectForDay = new AdornerRect(rect.Left - offset.X, rect.Top - offset.Y, rect.Width, rect.Height);

                    renderers[i] = new DateRenderer(date, date == today, isAnotherMonth, rectForDay, parameters);
                }

                return renderers;
            }
        }

        private class DateRenderer: IRenderer
        {
            private readonly IRenderer _renderer;

            public DateRenderer(UserDate date,
                bool isToday,
                bool isAnotherMonth,
                AdornerRect rectForDay,
                DateParameters parameters)
            {
                _renderer = CreateRenderer(rectForDay, parameters, date, isToday, isAnotherMonth);
            }

            public void Render(Canvas canvas)
            {
                _renderer.Render(canvas);
            }

            private static IRenderer CreateRenderer(AdornerRect rectForDay,
                DateParameters parameters,
                UserDate date,
                bool isToday,
                bool isAnotherMonth)
            {
                // The number is inset from the cell's top-left corner by the horizontal and
                // vertical margins.
                var offsetToRender = new AdornerLocation(rectForDay.Left + parameters.HorizontalMargin,
                    rectForDay.Top + parameters.VerticalMargin);

                var textPaint = parameters.GetDateTextPaint(date, isToday, isAnotherMonth);
                var textRenderer = new SingleLineTextRenderer(date.Day.ToString(), offsetToRender, textPaint);

                if (!isToday)
                {
                    return textRenderer;
                }
                else
                {
                    // Today's cell gets a tinted cell background plus a box sized to the text plus
                    // both margins on each side. Example: text 20 by 30 with margins 4 and 2 gives
                    // a box 28 by 34 at the cell's corner.
                    var todayBackgroundRenderer = new RectRenderer(rectForDay, parameters.TodayCellBackgroundPaint);

                    var rect = new AdornerRect(rectForDay.Left,
                        rectForDay.Top,
                        textRenderer.Width + parameters.HorizontalMargin * 2,
                        textRenderer.Height + parameters.VerticalMargin * 2);

                    var textBackgroundRenderer = new RectRenderer(rect, parameters.TodayTextBackgroundPaint);
                    
                    // Cell background, text box and text are passed in that order.
                    return new CompositeRenderer(new IRenderer[] { todayBackgroundRenderer, textBackgroundRenderer, textRenderer });
                }
            }
        }

        private class DateParameters
        {
            private readonly TextPaint _originalTextPaint;
            public Paint TodayTextBackgroundPaint { get; }
            public Paint TodayCellBackgroundPaint { get; }

            public int HorizontalMargin { get; }
            
            public int VerticalMargin { get; }

            public DateParameters(IAdornerSizeProvider sizeProvider)
            {
                // A throwaway TextView applies the normal text style so its paint carries the
                // style's font settings; that paint serves only as the template copied for each
                // color.
                var textView = new TextView(Android.App.Application.Context);
                textView.SetTextAppearance(Resource.Style.Garvivik_Text_Normal);
                _originalTextPaint = textView.Paint!;

                TodayTextBackgroundPaint = new Paint();
                TodayCellBackgroundPaint = new Paint();
                
                TodayTextBackgroundPaint.Color = GarvivikApplication.Current.Theme.Current.ControlColor.Background.ToAndroidColor();
                TodayCellBackgroundPaint.Color = GarvivikApplication.Current.Theme.Current.MainColor.ToAndroidColor();
                // 255 times 0.1 is 25.5, which Math.Round takes to 26, giving a faint tint of the
                // main color.
                TodayCellBackgroundPaint.Alpha = (Int32)Math.Round(255 * 0.1);
                
                HorizontalMargin = sizeProvider.ResolveDimensionPixelSize(Resource.Dimension.date_cell_date_text_horizontal_margin);
                VerticalMargin = sizeProvider.ResolveDimensionPixelSize(Resource.Dimension.date_cell_date_text_vertical_margin);
            }

            /// <summary>
            /// One TextPaint per distinct color, shared by every date drawn in that color.
            /// </summary>
            private readonly ConcurrentDictionary<Android.Graphics.Color, TextPaint> _textPaintsByColor =
                new ConcurrentDictionary<Android.Graphics.Color, TextPaint>();


            public TextPaint GetDateTextPaint(UserDate date, bool isToday, bool isAnotherMonth)
            {
                // Today always uses the control foreground color; other dates use their own color,
                // with SetAlpha(0.4f) applied when they belong to a month other than the target
                // month.
                var baseColor = isToday ? GarvivikApplication.Current.Theme.Current.ControlColor.Foreground.ToAndroidColor()
                    : isAnotherMonth ? date.GetAndroidColor().SetAlpha(0.4f)
                    : date.GetAndroidColor();
                
                return _textPaintsByColor.GetOrAdd(baseColor, x =>
                {
                    var paint = new TextPaint();
                    // Copying the template before setting the color leaves the shared template
                    // paint unchanged.
                    paint.Set(_originalTextPaint);
                    paint.Color = x;
                    return paint;
                });
            }
        }
    }
}
