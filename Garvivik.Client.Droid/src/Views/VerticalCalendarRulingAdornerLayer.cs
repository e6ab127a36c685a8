/*
 * Draws the grid lines of a vertical calendar across the months being drawn. Each week row gets a
 * horizontal line under it spanning the full surface width, and the first row also gets one above.
 * Vertical lines separate day columns and run from the top of the first week to the bottom of the
 * last. Nothing is cached and no preference is listened to; every draw recomputes positions from
 * the size provider and the current head day of week.
 */
using Android.Graphics;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// カレンダーの区切り線を表示する
    /// </summary>
    public class VerticalCalendarRulingAdornerLayer : MonthlyAdornerLayerBase
    {
        [NotNull] private readonly Paint _paint;

        public VerticalCalendarRulingAdornerLayer([NotNull] ICalendarAdornerLayerSurface layerSurface, [NotNull] IAdornerSizeProvider sizeProvider, int drawingExtraMonth, int preparingExtraMonths, int updateWeekOffset)
            : base(layerSurface, sizeProvider, drawingExtraMonth, preparingExtraMonths, updateWeekOffset)
        {
            _paint = new Paint
            {
                Color = KnownColors.Gray.ToAndroidColor()
            };
        }

        protected override IDisposable RegisterListenersCore() => Disposable.Empty;

        protected override void ClearCache()
        {
        }

        protected override void Prepare(ImmutableSortedSet<UserMonth> months)
        {
        }

        protected override void DrawMonth(Canvas canvas, ImmutableSortedSet<UserMonth> months)
        {
            // Returning early on an empty set is needed because First() and Last() below would
            // throw on it.
            if (months.IsEmpty)
            {
                return;
            }

            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

            var firstWeek = months.First().FirstDate.ToWeek(headDayOfWeek);
            var lastWeek = months.Last().LastDate.ToWeek(headDayOfWeek);

            // Walks every week number from the first to the last inclusive. For example, weeks 10
            // to 14 give five bottom lines plus the single top line.
            for (var index = firstWeek.WeekNumber; index <= lastWeek.WeekNumber; index++)
            {
                var week = new UserWeek(index, headDayOfWeek);

                var rectangle = SizeProvider.GetRect(week.BeginningDayOfWeek);

                canvas.DrawLine(0, rectangle.Bottom, SizeProvider.Width, rectangle.Bottom, _paint);

                if (index == firstWeek.WeekNumber)
                {
                    // Top - 1 puts the line one pixel above the first row, matching the vertical
                    // lines drawn at Left - 1.
                    canvas.DrawLine(0, rectangle.Top - 1, SizeProvider.Width, rectangle.Top - 1, _paint);
                }
            }

            // The vertical lines span from the top of the first week's row to the bottom of the
            // last week's row.
            var top = SizeProvider.GetRect(firstWeek.BeginningDayOfWeek).Top;
            var bottom = SizeProvider.GetRect(lastWeek.BeginningDayOfWeek).Bottom;

            // Skip(1) leaves out the first column, so no line is drawn at the left edge; seven
            // days yield six separators.
            foreach (var date in firstWeek.Term.Skip(1))
            {
                var rect = SizeProvider.GetRect(date);

                canvas.DrawLine(rect.Left - 1, top, rect.Left - 1, bottom, _paint);
            }
        }
    }
}
