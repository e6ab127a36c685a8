/*
 * Draws calendar adornments with one pooled render node per visible week, each positioned across
 * that week's seven day cells and drawn onto the canvas. When the viewport changes, nodes for
 * weeks that left the view go back to the pool, and weeks that newly entered it are built from
 * renderers cached in the weekly core. Render requests rebuild a week only if it is already shown
 * or inside the current viewport.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using Android.Graphics;
using Android.Views;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Threading;

namespace Garvivik.Client.Droid.Views
{
    public class RenderNodeBasedWeeklyAdornerLayer : WeeklyAdornerLayerBase<AdornerWeekRenderNode>
    {
        private GenericPool<AdornerWeekRenderNode> _pool;

        /// <summary>
        /// Created lazily on first use; released nodes are handed out again by later Get calls.
        /// </summary>
        protected GenericPool<AdornerWeekRenderNode> Pool => _pool ??= new GenericPool<AdornerWeekRenderNode>(() => new AdornerWeekRenderNode());

        public RenderNodeBasedWeeklyAdornerLayer(CalendarAdornerLayerRenderNode layerSurface, IAdornerSizeProvider sizeProvider, IWeeklyAdornerLayerCore weeklyAdornerLayerCore)
            : base(layerSurface, sizeProvider, weeklyAdornerLayerCore)
        { }

        protected override void OnRenderingRequested(WeeklyLayerRenderRequestArgs args, UserTerm currentViewport, bool isUrgent)
        {
            // Updates a week that is already shown or that overlaps the viewport, and ignores
            // the rest, which get rendered when they scroll in.
            if (VisibleWeeks.ContainsKey(args.Week) || TermToWeeks(currentViewport).Contains(args.Week))
            {
                ShowOrUpdateWeek(args.Week, args.Renderers, args.Timestamp, isUrgent);
            }
        }

        protected override void ChangeViewportCore(UserTerm currentViewport)
        {
            var renderTargets = TermToWeeks(currentViewport);
            // Keys are copied with ToArray because entries are removed inside the loop. Weeks
            // still in view are removed from renderTargets, so only new weeks get built. Example:
            // with visible weeks {W1, W2} and a viewport of {W2, W3}, W2 is kept, W1 is released
            // and W3 is built.
            foreach (var itr in VisibleWeeks.Keys.ToArray())
            {
                if (renderTargets.Contains(itr))
                {
                    renderTargets.Remove(itr);
                    continue;
                }

                // The node is released only if this call removed it, so one node is not returned
                // to the pool twice.
                if (VisibleWeeks.TryRemove(itr, out var removed))
                {
                    Pool.Release(removed);
                }
            }

            foreach (var itr in renderTargets)
            {
                // A week with no cached renderers stays blank until a render request arrives for
                // it.
                if (WeeklyAdornerLayerCore.TryGetRenderers(itr, out var renderers))
                {
                    ShowOrUpdateWeek(itr, renderers.Renderers, renderers.Timestamp, false);
                }
            }
        }

        private void ShowOrUpdateWeek(UserWeek week, IReadOnlyList<IRenderer> renderers, DateTimeOffset timestamp, bool isUrgent)
        {
            // A fresh node is taken from the pool even when the week already has one; the old node
            // is released in the update branch of AddOrUpdate.
            var node = Pool.Get();

            var startRect = SizeProvider.GetRect(week.BeginningDayOfWeek);
            var endRect = SizeProvider.GetRect(week[6]);
            // The rect runs from the first day's left and top to the seventh day's right, using
            // the first day's bottom for the height of the whole row.
            var r = AdornerRect.FromLTRB(startRect.Left, startRect.Top, endRect.Right, startRect.Bottom);

            node.SetPosition(r);
            node.UpdateRenderers(renderers, timestamp, true);

            VisibleWeeks.AddOrUpdate(week,
                                     _ => node,
                                     (_, old) =>
                                     {
                                         Pool.Release(old);
                                         return node;
                                     }
            );

            // Builds driven by a viewport change pass false; render requests pass their own
            // urgency.
            RequestRedraw(isUrgent);
        }

        protected override void OnDraw(Canvas canvas, UserTerm currentViewport)
        {
            // Draws whatever nodes VisibleWeeks holds, which ChangeViewportCore keeps trimmed to
            // the viewport.
            foreach (var itr in VisibleWeeks.Values)
            {
                itr.Render(canvas);
            }
        }
    }
}
