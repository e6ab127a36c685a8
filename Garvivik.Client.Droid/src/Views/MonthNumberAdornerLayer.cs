/*
 * Draws each month's number in gray, in a large text style, centered across the view's width and
 * placed near the vertical middle of the rows the month covers. Renderers are cached per month.
 * Prepare fills the cache, and DrawMonth creates any missing entries through the same factory. No
 * listener is registered, so entries are dropped only by ClearCache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    public class MonthNumberAdornerLayer : MonthlyAdornerLayerBase
    {
        private readonly TextPaint _textPaint;

        private readonly ConcurrentDictionary<UserMonth, SingleLineTextRenderer> _renderersCache =
            new ConcurrentDictionary<UserMonth, SingleLineTextRenderer>();

        public MonthNumberAdornerLayer(ICalendarAdornerLayerSurface layerSurface,
            IAdornerSizeProvider sizeProvider,
            Int32 drawingExtraMonth,
            Int32 preparingExtraMonths, 
            Int32 updateWeekOffset)
            : base(layerSurface, sizeProvider, drawingExtraMonth, preparingExtraMonths, updateWeekOffset)
        {
            var textView = new TextView(Android.App.Application.Context);
            textView.SetTextAppearance(Resource.Style.Garvivik_Text_Big);
            _textPaint = textView.Paint!;
            _textPaint.Color = KnownColors.Gray.ToAndroidColor();
        }

        protected override void ClearCache()
        {
            _renderersCache.Clear();
        }

        protected override IDisposable RegisterListenersCore() => Disposable.Empty;

        protected override void Prepare(ImmutableSortedSet<UserMonth> months)
        {
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

            foreach (var month in months)
            {
                _renderersCache.GetOrAdd(month, x => GetRenderer(x, headDayOfWeek));
            }
        }

        protected override void DrawMonth(Canvas canvas, ImmutableSortedSet<UserMonth> months)
        {
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

            foreach (var month in months)
            {
                var renderer = _renderersCache.GetOrAdd(month, x => GetRenderer(x, headDayOfWeek));
                renderer.Render(canvas);
            }
        }

        /// <summary>
        /// A first renderer at the zero location is built only to measure the text, and its width
        /// and height place the one that is returned.
        /// </summary>
        private SingleLineTextRenderer GetRenderer(UserMonth month, DayOfWeek headDayOfWeek)
        {
            var monthText = month.Month.ToString();
            var firstWeek = UserWeek.FromDate(month.FirstDate, headDayOfWeek);
            var lastWeek = UserWeek.FromDate(month.LastDate, headDayOfWeek);
            
            // The number of week rows the month touches. Example: a month spanning weeks 10 to 14
            // touches 5 rows.
            var rectCompletelyFilled = lastWeek.WeekNumber - firstWeek.WeekNumber + 1;
            var renderer = new SingleLineTextRenderer(monthText, AdornerLocation.Zero, _textPaint);
            // Half the view width minus half the text width centers the number horizontally.
            var horizontalOffset = SizeProvider.Width / 2 - renderer.Width / 2;
            AdornerLocation offset;

            // With an even row count the text is centered between the top of the 1st's row and the
            // bottom of the last date's row.
            if (rectCompletelyFilled % 2 == 0)
            {
                var top = SizeProvider.GetRect(month.FirstDate).Top;
                var bottom = SizeProvider.GetRect(month.LastDate).Bottom;
                var verticalOffset = top + ((bottom - top) / 2) - renderer.Height / 2;
                
                offset = new AdornerLocation(horizontalOffset, verticalOffset);
                
            }
            else
            {
                // With an odd row count the middle row is used, e.g. week 10 plus 5/2 gives week
                // 12. The text is centered on that row's top edge when the first week holds at
                // least as many of the month's days as the last week, otherwise on its bottom
                // edge, so it leans toward the fuller end.
                var firstWeekCount = firstWeek.Term.Count(x => x.Month == month.Month);
                var lastWeekCount = lastWeek.Term.Count(x => x.Month == month.Month);

                var centerWeekNumber = firstWeek.WeekNumber + rectCompletelyFilled / 2;
                var centerWeek = new UserWeek(centerWeekNumber, headDayOfWeek);
                var centerCell = SizeProvider.GetRect(centerWeek.BeginningDayOfWeek);

                var verticalOffset = firstWeekCount >= lastWeekCount ? centerCell.Top: centerCell.Bottom;
                offset = new AdornerLocation(horizontalOffset, verticalOffset - renderer.Height / 2);
            }

            return new SingleLineTextRenderer(monthText, offset, _textPaint);
        }
    }
}
