/*
 * Draws the grid lines of the horizontal calendar in gray: one horizontal line under each week row
 * and one vertical line between day columns. The lines depend only on the months passed in and on
 * the size provider's geometry, so the layer keeps no cache and prepares nothing.
 */
using System;
using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using Android.Graphics;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    public class HorizontalCalendarRulingAdornerLayer : MonthlyAdornerLayerBase
    {
        private readonly Paint _paint;

        public HorizontalCalendarRulingAdornerLayer(ICalendarAdornerLayerSurface layerSurface
            , IAdornerSizeProvider sizeProvider
            , int drawingExtraMonth
            , int preparingExtraMonths
            , int updateWeekOffset)
            : base(layerSurface, sizeProvider, drawingExtraMonth, preparingExtraMonths, updateWeekOffset)
        {
            _paint = new Paint
            {
                Color = KnownColors.Gray.ToAndroidColor()
            };
        }

        protected override IDisposable RegisterListenersCore()
        {
            // 外部からデータ更新受信不要
            return Disposable.Empty;
        }

        protected override void ClearCache()
        {
        }

        protected override void Prepare(ImmutableSortedSet<UserMonth> months)
        {
        }

        protected override void DrawMonth(Canvas canvas, ImmutableSortedSet<UserMonth> months)
        {
            if (months.IsEmpty)
            {
                return;
            }

            var left = 0;

            // The user's head day of week decides which dates share a row, so the first and last
            // weeks are computed with it.
            var weekStart = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value
                .ToDayOfWeek();
            var firstDayOfWeek = months.First().FirstDate.ToWeek(weekStart);
            var lastDayOfWeek = months.Last().LastDate.ToWeek(weekStart);

            // Week numbers run from the week holding the first month's first date through the week
            // holding the last month's last date, and each row gets a line along its bottom across
            // the full width.
            for (var i = firstDayOfWeek.WeekNumber; i <= lastDayOfWeek.WeekNumber; i++)
            {
                var cellWeek = new UserWeek(i, weekStart);
                var rect = SizeProvider.GetRect(cellWeek.BeginningDayOfWeek);

                canvas.DrawLine(left, rect.Bottom, SizeProvider.Width, rect.Bottom, _paint);
            }

            var viewTop = SizeProvider.GetRect(firstDayOfWeek.BeginningDayOfWeek).Top;
            var viewBottom = SizeProvider.GetRect(lastDayOfWeek.BeginningDayOfWeek).Bottom;
            // Columns are the same in every row, so the first week's days give all x positions;
            // the first day is skipped, and each line sits one pixel left of its cell.
            foreach (var userDate in firstDayOfWeek.Term.Skip(1))
            {
                var r = SizeProvider.GetRect(userDate);
                canvas.DrawLine(r.Left - 1, viewTop, r.Left - 1, viewBottom, _paint);
            }

            // 最後の日付右にラインを引く
            {
                var r = SizeProvider.GetRect(firstDayOfWeek.Term.End);
                canvas.DrawLine(r.Right, viewTop, r.Right, viewBottom, _paint);
            }
        }
    }
}
