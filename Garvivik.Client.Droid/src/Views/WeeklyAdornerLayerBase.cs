/*
 * Declares two value types that carry a week's renderers with a timestamp, one as a render request
 * with an urgency flag and one as a cached entry, plus a month-based adorner layer base.
 * MonthlyAdornerLayerBase recomputes its target months only when the viewport moves into a new
 * trigger month. It stores the drawing set under a reader-writer lock, asks the subclass to
 * Prepare a wider set, and on each draw hands the current set to DrawMonth. A layout change clears
 * the cache and resets the trigger so the next viewport forces a recompute.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Threading;
using Android.Graphics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Threading;

namespace Garvivik.Client.Droid.Views
{
    public readonly struct WeeklyLayerRenderRequestArgs
    {
        public UserWeek Week { get; }
        public IReadOnlyList<IRenderer> Renderers { get; }
        public DateTimeOffset Timestamp { get; }
        public bool IsUrgent { get; }

        public WeeklyLayerRenderRequestArgs(UserWeek week, IReadOnlyList<IRenderer> renderers, DateTimeOffset timestamp, bool isUrgent)
        {
            Week = week;
            Renderers = renderers;
            Timestamp = timestamp;
            IsUrgent = isUrgent;
        }
    }

    public readonly struct WeeklyLayerCachedRenderers
    {
        public IReadOnlyList<IRenderer> Renderers { get; }
        public DateTimeOffset Timestamp { get; }

        public WeeklyLayerCachedRenderers(IReadOnlyList<IRenderer> renderers, DateTimeOffset timestamp)
        {
            Renderers = renderers;
            Timestamp = timestamp;
        }
    }

    public abstract class MonthlyAdornerLayerBase : CalendarAdornerLayerBase
    {
        protected abstract void ClearCache();
        protected abstract void Prepare(ImmutableSortedSet<UserMonth> months);
        protected abstract void DrawMonth(Canvas canvas, ImmutableSortedSet<UserMonth> months);

        private readonly ReaderWriterLockSlim _targetMonthLock = new ReaderWriterLockSlim();
        private ImmutableSortedSet<UserMonth> _targetMonths = ImmutableSortedSet<UserMonth>.Empty;

        protected int DrawingExtraMonth { get; }
        protected int PreparingExtraMonths { get; }

        private readonly int _updateWeekOffset;
        private UserMonth _prevUpdateTriggerMonth;

        protected MonthlyAdornerLayerBase(ICalendarAdornerLayerSurface layerSurface, IAdornerSizeProvider sizeProvider, int drawingExtraMonth, int preparingExtraMonths, int updateWeekOffset)
            : base(layerSurface, sizeProvider)
        {
            DrawingExtraMonth = drawingExtraMonth;
            PreparingExtraMonths = preparingExtraMonths;
            _updateWeekOffset = updateWeekOffset;

            // A sentinel two months before the calendar's first month, so a viewport's trigger
            // month normally differs from it and the first ChangeViewportCore recomputes.
            _prevUpdateTriggerMonth = Client.Logics.Domains.Calendar.Calendar.FirstDate.ToMonth().AddMonths(-2);
        }

        protected sealed override void OnLayoutChanged()
        {
            ClearCache();
            _prevUpdateTriggerMonth = Client.Logics.Domains.Calendar.Calendar.FirstDate.ToMonth().AddMonths(-2);

            // With no current viewport, only the cache clear and the reset happen, and the next
            // viewport change does the recompute.
            if (GetCurrentViewport() is not { } viewport)
            {
                return;
            }

            ChangeViewportCore(viewport);
        }

        protected sealed override void ChangeViewportCore(UserTerm currentViewport)
        {
            // The trigger month is the month of the viewport start shifted by _updateWeekOffset
            // weeks. Example: with an offset of 2 and a start of Jan 25, the shifted date is Feb
            // 8, giving February. Scrolling that keeps the same trigger month does nothing.
            var updateTriggerMonth = currentViewport.Start.AddDays(_updateWeekOffset * 7).ToMonth();
            if (_prevUpdateTriggerMonth == updateTriggerMonth)
            {
                return;
            }

            _prevUpdateTriggerMonth = updateTriggerMonth;

            // The drawing range is inclusive. Example: a viewport from Mar 28 to May 2 with
            // DrawingExtraMonth 1 gives February through June, five months.
            var start = currentViewport.Start.ToMonth().AddMonths(-DrawingExtraMonth);
            var end = currentViewport.End.ToMonth().AddMonths(DrawingExtraMonth);
            var (s, e, m) = (start, end, EnumerableExtensions(start, end).ToImmutableSortedSet());

            // OnDraw reads the set under the read lock, so it takes either the old set or the new
            // one.
            using (_targetMonthLock.WriteLock())
            {
                _targetMonths = m;
            }

            // Prepare receives the drawing range widened by PreparingExtraMonths on each side; for
            // example, February through June widened by 2 becomes December through August.
            var monthsInPreparing = EnumerableExtensions(s.AddMonths(-PreparingExtraMonths), e.AddMonths(PreparingExtraMonths)).ToImmutableSortedSet();
            Prepare(monthsInPreparing);
            RequestRedraw(true);
        }

        protected override void OnDraw(Canvas canvas, UserTerm currentViewport)
        {
            ImmutableSortedSet<UserMonth> monthInDrawing;
            using (_targetMonthLock.ReadLock())
            {
                monthInDrawing = _targetMonths;
            }

            DrawMonth(canvas, monthInDrawing);
        }

        /// <summary>
        /// Yields each month from start to end inclusive, and nothing if start is after end.
        /// </summary>
        internal static IEnumerable<UserMonth> EnumerableExtensions(UserMonth start, UserMonth end)
        {
            for (var month = start; month <= end; month = month.AddMonths(1))
            {
                yield return month;
            }
        }
    }
}
