/*
 * Shades every other month of the calendar grid with a light gray fill, counting from the month
 * the provider reports as standard. Each shaded month becomes up to three rectangles: its partial
 * first week row, its block of full weeks, and its partial last week row. These are computed from
 * the size provider's cell rectangles and cached per month in a concurrent dictionary. A change of
 * standard month only triggers a redraw, because the cached rectangles don't depend on which month
 * is current. The cache is emptied through ClearCache.
 */
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Android.OS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using Android.Graphics;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using Garvivik.Client.Droid.Views.Helpers;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views
{
    public class BackgroundAdornerLayer : MonthlyAdornerLayerBase
    {
        private readonly ICalendarAdornerMonthProvider _monthProvider;
        private readonly Paint _alternateMonthPaint;

        /// <summary>
        /// Reference month for the alternation; it starts from the provider's value and is replaced
        /// by the subscription in RegisterListenersCore.
        /// </summary>
        private UserMonth _currentMonth;

        private readonly ConcurrentDictionary<UserMonth, IReadOnlyList<AdornerRect>> _rectsCache =
            new ConcurrentDictionary<UserMonth, IReadOnlyList<AdornerRect>>();

        public BackgroundAdornerLayer(
            ICalendarAdornerLayerSurface layerSurface, IAdornerSizeProvider sizeProvider,
            int drawingExtraMonth, int preparingExtraMonths, int updateWeekOffset,
            ICalendarAdornerMonthProvider monthProvider)
            : base(layerSurface, sizeProvider, drawingExtraMonth, preparingExtraMonths, updateWeekOffset)
        {
            _monthProvider = monthProvider;
            _currentMonth = monthProvider.StandardMonth.Value;
            _alternateMonthPaint = new Paint
            {
                Color = KnownColors.LightGray.ToAndroidColor()
            };
        }

        protected override IDisposable RegisterListenersCore()
            => _monthProvider
                .StandardMonth
                .SubscribeWeakOnOriginalThread(x =>
                {
                    // Repeated values are ignored, so an urgent redraw happens only when the month
                    // actually changes.
                    if (x != _currentMonth)
                    {
                        _currentMonth = x;
                        RequestRedraw(isUrgent: true);
                    }
                });

        protected override void ClearCache()
            => _rectsCache.Clear();

        /// <summary>
        /// Fills the cache ahead of drawing for the same months DrawMonth would shade. For example,
        /// with current Month 5, a month with Month 6 (difference 1) is cached and one with Month 7
        /// (difference 2) is skipped.
        /// </summary>
        protected override void Prepare(ImmutableSortedSet<UserMonth> months)
        {
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();
            foreach (var month in months)
            {
                // 現在月から偶数月離れていれば背景色リストの計算が不要になる
                if (Math.Abs(month.Month - _currentMonth.Month) % 2 != 0)
                {
                    _rectsCache.GetOrAdd(month, x => GetMonthRects(x, headDayOfWeek));
                }
            }
        }

        protected override void DrawMonth(Canvas canvas, ImmutableSortedSet<UserMonth> months)
        {
            // Read on each draw and passed into GetMonthRects, so newly built rectangles use the
            // preference in force at that moment.
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();
            foreach (var month in months)
            {
                // 現在月から偶数月離れていれば背景色リストの計算が不要になる
                if (Math.Abs(month.Month - _currentMonth.Month) % 2 != 0)
                {
                    var rects = _rectsCache.GetOrAdd(month, x => GetMonthRects(x, headDayOfWeek));
                    foreach (var rect in rects)
                    {
                        canvas.DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, _alternateMonthPaint);
                    }
                }
            }
        }

        // 塗りつぶし対象範囲の四隅の座標を取る
        private IReadOnlyList<AdornerRect> GetMonthRects(UserMonth month, System.DayOfWeek headDayOfWeek)
        {
            // At most three rectangles are added: the first week row, the last week row and the
            // middle block.
            var result = new List<AdornerRect>(3);
            var monthStart = month.FirstDate;

            var monthStartRect = SizeProvider.GetRect(monthStart);
            var monthStartWeek = monthStart.ToWeek(headDayOfWeek);
            var left = monthStartRect.Left;
            var top = monthStartRect.Top;
            // The month does not start on the week's first day, so its first row is partial. That
            // row is shaded from the month's first cell to the cell of the week's day at index 6,
            // and the block then starts at the cell after that day, on the next row.
            if (monthStartWeek.BeginningDayOfWeek != monthStart)
            {
                // 前月末週を含む場合の処理

                var prevMonthLastDate = monthStartWeek[6];
                var prevMonthLastRect = SizeProvider.GetRect(prevMonthLastDate);
                result.Add(AdornerRect.FromLTRB(
                    left: monthStartRect.Left,
                    top: monthStartRect.Top,
                    right: prevMonthLastRect.Right,
                    bottom: monthStartRect.Bottom));

                var nextWeekFirstDayOfWeek = SizeProvider.GetRect(prevMonthLastDate.AddDays(1));
                top = nextWeekFirstDayOfWeek.Top;
                left = nextWeekFirstDayOfWeek.Left;
            }

            var monthEndRect = SizeProvider.GetRect(month.LastDate);
            var monthEndWeek = month.LastDate.ToWeek(headDayOfWeek);
            var bottom = monthEndRect.Bottom;
            var right = monthEndRect.Right;
            // The month does not end on the week's last day. The last row is shaded from `left` to
            // the month's last cell, and the block then ends at the cell before that week begins,
            // on the row above. For example, with Sunday-first weeks, a month from Wednesday the
            // 1st to Tuesday the 30th yields three rectangles.
            if (monthEndWeek[6] != month.LastDate)
            {
                // 翌月初週を含む場合の処理

                result.Add(AdornerRect.FromLTRB(
                    left: left,
                    top: monthEndRect.Top,
                    right: monthEndRect.Right,
                    bottom: monthEndRect.Bottom));

                var prevWeekLastDayOfWeek = SizeProvider.GetRect(
                    monthEndWeek.BeginningDayOfWeek.AddDays(-1));
                bottom = prevWeekLastDayOfWeek.Bottom;
                right = prevWeekLastDayOfWeek.Right;
            }

            // Middle block of full weeks; when both ends are whole weeks, this single rectangle
            // covers the whole month.
            result.Add(AdornerRect.FromLTRB(left, top, right, bottom));

            return result;
        }
    }
}
