using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Shows event bands by giving each visible week its own pooled child view instead of drawing
    /// on the layer surface.
    /// </summary>
    public class ViewBasedWeeklyAdornerLayer : WeeklyAdornerLayerBase<AdornerWeekView>
    {
        private readonly CalendarAdornerLayerView _layerView;
        private GenericAsyncPool<AdornerWeekView> _pool;
        /// <summary>
        /// Views are made on the UI thread, start invisible and are added to the layer once;
        /// release only hides them, so a recycled view keeps its parent and layout params.
        /// </summary>
        protected GenericAsyncPool<AdornerWeekView> Pool =>
            _pool ??= new GenericAsyncPool<AdornerWeekView>(
                async () => await UIDispatcher.DispatchTaskAsync(() =>
                {
                    var view = new AdornerWeekView(_layerView.Context);
                    view.Visibility = ViewStates.Invisible;
                    _layerView.AddView(view);
                    return view;
                }),
                onAfterRelease: async x => await UIDispatcher.DispatchTaskAsync(() => x.Visibility = ViewStates.Invisible));
        
        public ViewBasedWeeklyAdornerLayer(
            CalendarAdornerLayerView layerSurface,
            IAdornerSizeProvider sizeProvider,
            IWeeklyAdornerLayerCore weeklyAdornerLayerCore) :
            base(layerSurface, sizeProvider, weeklyAdornerLayerCore)
        {
            _layerView = layerSurface;
            // refuse default drawing method - because this class use childview mechanism
            _layerView.SetWillNotDraw(true);
            // Set together with SetWillNotDraw so the surface skips its own drawing and only the
            // child week views paint.
            _layerView.SuspendDraw = true;
        }

        /// <summary>
        /// A week already on screen just gets its renderers swapped; an unseen week is shown only
        /// if it overlaps the viewport, so work for scrolled-away weeks is dropped.
        /// </summary>
        protected override void OnRenderingRequested(WeeklyLayerRenderRequestArgs args, UserTerm currentViewport, bool isUrgent)
        {
            if (VisibleWeeks.TryGetValue(args.Week, out var weekView))
            {
                UIDispatcher.DispatchAndForget(() => weekView.UpdateRenderers(args.Renderers, args.Timestamp, false));

            }
            else
            {
                if (TermToWeeks(currentViewport).Contains(args.Week))
                    ShowAdornerBandWeekAsync(args.Week, args.Renderers, args.Timestamp).Forget();
            }
        }

        /// <summary>
        /// Diffs the visible weeks against the new viewport: weeks that stay are kept as they are,
        /// weeks that left go back to the pool, and new weeks appear only if cached renderers
        /// already exist.
        /// </summary>
        protected override void ChangeViewportCore(UserTerm currentViewport)
        {
            var viewingWeeks = TermToWeeks(currentViewport);
            foreach (var week in VisibleWeeks.Keys.ToArray())
            {
                // if same week exists, then do nothing
                if (viewingWeeks.Contains(week))
                {
                    // What remains in viewingWeeks afterwards is only the weeks that still need a
                    // view.
                    viewingWeeks.Remove(week);
                }
                // if visible week does not present at current viewport, remove it.
                else
                {
                    // TryRemove keeps a week from being released twice if another thread took it
                    // out first.
                    if (VisibleWeeks.TryRemove(week, out var x))
                    {
                        Pool.ReleaseAsync(x).Forget();
                    }
                }
            }

            // remained week is in current viewport but not shown yet
            foreach (var remainedWeek in viewingWeeks)
            {
                // but if week has renderers, show it.
                if (WeeklyAdornerLayerCore.TryGetRenderers(remainedWeek, out var renderer))
                {
                    ShowAdornerBandWeekAsync(remainedWeek, renderer.Renderers, renderer.Timestamp)
                        .Forget();
                }
            }
        }

        /// <summary>
        /// The view is taken from the pool before the week is claimed, so two requests for one week
        /// may each get a view; the loser returns early.
        /// </summary>
        private async ValueTask ShowAdornerBandWeekAsync(UserWeek week, IReadOnlyList<IRenderer> renderers, DateTimeOffset timestamp)
        {
            var view = await Pool.GetAsync();
            if (!VisibleWeeks.TryAdd(week, view))
            {
                // request duplicated showAdornerBand.
                return;
            }
            // The renderers (which invalidate the view), layout params, translation and visibility
            // below must be touched on the main thread; a view reused from the pool comes back on
            // the caller's thread.
            await UIDispatcher.OnMainThread();

            // Renderers are set before the view is positioned and made visible, so it never shows
            // stale bands from an earlier week.
            view.UpdateRenderers(renderers, timestamp, true);
            
            var startDateRect = SizeProvider.GetRect(week.BeginningDayOfWeek);
            
            if (view.LayoutParameters == null)
            {
                // -1 is MATCH_PARENT width; the height follows the week row height.
                var layoutParameters = _layerView.GenerateDefaultLayoutParams(
                    -1,
                    startDateRect.Height);
                view.LayoutParameters = layoutParameters;
            }
            else if (view.LayoutParameters.Height != startDateRect.Height)
            {
                view.LayoutParameters.Height = startDateRect.Height;
            }

            // Week views are placed by translation rather than by layout, so moving a recycled
            // view needs no new layout pass.
            view.TranslationY = startDateRect.Top;
            view.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Empty override; this layer draws nothing through the canvas itself.
        /// </summary>
        protected override void OnDraw(Canvas canvas, UserTerm currentViewport)
        {
        }
    }
}
