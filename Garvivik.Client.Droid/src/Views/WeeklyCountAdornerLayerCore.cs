/*
 * Keeps, for each date, a badge showing by how much the date's band count exceeds the maximum
 * number of band steps, and hands the badges out grouped by week. RegisterListeners subscribes to
 * the update source on the task pool. HandleContainerUpdated turns each date's count into a
 * CountRenderer or removes one, stamps the week's time, and pushes the affected weeks into a
 * rendering buffer. The buffer's batched output is reduced to one entry per week and passed to the
 * base RequestRendering. TryGetRenderers reads the same dictionaries to assemble a week's badges.
 * Badge bitmaps come from a cache that the constructor starts building on a background task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Java.Lang;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Client.Droid.Views.Calendar;

namespace Garvivik.Client.Droid.Views
{
    public class WeeklyCountAdornerLayerCore : WeeklyAdornerLayerCoreBase
    {
        /// <summary>
        /// Null until RegisterListeners runs. Writes go through ?., so a rendering request made
        /// while it is null is dropped.
        /// </summary>
        [CanBeNull] private RenderingRequestBuffer<(UserWeek, WeeklyLayerCachedRenderers)> _renderingRequestBuffer;
        /// <summary>
        /// One default paint is shared by every CountRenderer this layer creates.
        /// </summary>
        private readonly Paint _imagePaint = new Paint();
        private readonly AdornerSize _drawableSize;

        /// <summary>
        /// Holds only dates whose exceeded count is above zero. A missing key means that date shows
        /// no badge.
        /// </summary>
        private readonly ConcurrentDictionary<UserDate, CountRenderer> _knownCounts =
            new ConcurrentDictionary<UserDate, CountRenderer>();

        /// <summary>
        /// Built on the thread pool so that converting the drawables does not run in the
        /// constructor. The first read of .Result blocks until the cache is ready.
        /// </summary>
        private readonly Task<ExceededImageCache> _imageCacheTask;

        private readonly IMaxBandStepsSource _maxBandStepsSource;

        /// <summary>
        /// Records the time a badge in that week was last added or replaced. Removing a badge does
        /// not update it.
        /// </summary>
        private readonly ConcurrentDictionary<UserWeek, DateTimeOffset> _timestamps =
            new ConcurrentDictionary<UserWeek, DateTimeOffset>();

        private readonly IObservable<CountAdornerData> _updateSource;

        public WeeklyCountAdornerLayerCore(IAdornerSizeProvider sizeProvider,
            IMaxBandStepsSource maxBandStepsSource, IObservable<CountAdornerData> updateSource) : base(sizeProvider)
        {
            _maxBandStepsSource = maxBandStepsSource;
            _updateSource = updateSource;

            // The badge is square, with both sides set to the single resolved pixel dimension.
            var exceededDrawableDimension = sizeProvider.ResolveDimensionPixelSize(Resource.Dimension.exceeded_size);
            _drawableSize = new AdornerSize(exceededDrawableDimension, exceededDrawableDimension);

            _imageCacheTask = Task.Run(() =>
                new ExceededImageCache(sizeProvider, _drawableSize)
            );
        }

        public override IDisposable RegisterListeners()
        {
            // A fresh buffer is created on each registration, replacing any earlier one.
            _renderingRequestBuffer = new RenderingRequestBuffer<(UserWeek, WeeklyLayerCachedRenderers)>();

            var renderingRequestDisposable = _renderingRequestBuffer.RenderingRequested.SubscribeWeakOnOriginalThread(args =>
            {
                // Several requests for the same week within one batch collapse to one entry before
                // rendering, so each week is rendered at most once per batch.
                var distinctedRequests = args.Values.ToDistinctedDictionary(x => x.Item1, x => x.Item2);
                foreach (var (week, renderers) in distinctedRequests)
                {
                    RequestRendering(week, renderers, args.IsUrgent);
                }
            });

            // Remove events are filtered out before the handler runs. The handler is observed on
            // the task pool, where its blocking read of the image cache does not hold up the
            // emitting thread.
            var updateDisposable = _updateSource
                .Where(x => x.Event != CalendarAdornerContainerEvent.Remove)
                .ObserveOn(TaskPoolScheduler.Default)
                .SubscribeWeakOnOriginalThread(HandleContainerUpdated);

            // Disposing the returned object ends both the buffer subscription and the update
            // subscription.
            return StableCompositeDisposable.Create(renderingRequestDisposable, updateDisposable);
        }

        /// <summary>
        /// Always returns true. Dates without a badge are skipped, so a week with no exceeded dates
        /// yields an empty array. A week that was never stamped gets the current time as its
        /// timestamp.
        /// </summary>
        public override bool TryGetRenderers(UserWeek week, out WeeklyLayerCachedRenderers renderers)
        {
            var countRenderers = week.Term.Select(x => _knownCounts.TryGetValue(x, out var renderer) ? renderer : null)
                .WhereNotNull()
                .ToArray();

            var timestamp =
                _timestamps.GetValueOrDefault(week, GarvivikApplication.Current.Clock.RealNow().DateTimeOffset);
            renderers = new WeeklyLayerCachedRenderers(countRenderers, timestamp);
            return true;
        }

        private void HandleContainerUpdated(CountAdornerData data)
        {
            // The limit is read once per update, so all dates in one batch are measured against
            // the same value.
            var maxBandSteps = _maxBandStepsSource.MaxBandSteps.Value;
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value
                .ToDayOfWeek();
            var requestWeeks = new HashSet<UserWeek>();
            foreach (var (date, count) in data.Counts)
            {
                // For example, a limit of 3 and a count of 5 give an exceeded value of 2. A count
                // of 3 or fewer gives zero or less, which means no badge.
                var exceeded = count - maxBandSteps;
                if (_knownCounts.TryGetValue(date, out var renderer))
                {
                    // An unchanged exceeded value needs no new renderer and no redraw.
                    if (renderer.Count == exceeded) continue;

                    if (exceeded <= 0)
                    {
                        // The badge is dropped, and its week is still queued so the redraw clears
                        // the old badge.
                        _knownCounts.TryRemove(date, out _);
                        requestWeeks.Add(UserWeek.FromDate(date, headDayOfWeek));
                        continue;
                    }
                }
                else if (exceeded <= 0)
                {
                    continue;
                }

                // Reached for a new positive count or a changed one. The renderer is rebuilt
                // because its image depends on the count.
                var rect = SizeProvider.GetRect(date);
                var image = _imageCacheTask.Result.GetImage(exceeded);
                // The badge's right edge lines up with the cell's right edge. Its y value is the
                // cell's height minus the badge height.
                var location = new AdornerLocation(rect.Right - _drawableSize.Width, rect.Height - _drawableSize.Height);
                var newRenderer = new CountRenderer(exceeded, location, image, _imagePaint);
                var week = UserWeek.FromDate(date, headDayOfWeek);
                _knownCounts[date] = newRenderer;
                _timestamps[week] = GarvivikApplication.Current.Clock.RealNow().DateTimeOffset;
                // The set gathers affected weeks, so several changed dates in one week produce a
                // single request.
                requestWeeks.Add(week);
            }

            foreach (var week in requestWeeks)
            {
                if (TryGetRenderers(week, out var renderers))
                {
                    // The update's IsUrgent flag is passed through with each week's renderers.
                    _renderingRequestBuffer?.RequestRendering((week, renderers), data.IsUrgent);
                }
            }
        }

        private class ExceededImageCache
        {
            [NotNull]
            private readonly IReadOnlyList<Bitmap> _bitmaps;

            public ExceededImageCache(IAdornerSizeProvider sizeProvider, AdornerSize size)
            {
                // The order matters: GetImage indexes this array directly by the exceeded count.
                var drawables = new[]
                {
                    sizeProvider.ResolveDrawable(Resource.Drawable.over_range),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_11),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_12),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_13),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_14),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_15),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_16),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_17),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_18),
                    sizeProvider.ResolveDrawable(Resource.Drawable.badge_text_19)
                };

                var drawableSize = new Size(size.Width, size.Height);

                var bitmaps = new Bitmap[drawables.Length];
                for (var i = 0; i < drawables.Length; i++)
                {
                    var drawable = drawables[i];
                    // The bounds are set before conversion so each drawable fills the full badge
                    // size in its bitmap.
                    drawable.SetBounds(0, 0, size.Width, size.Height);
                    bitmaps[i] = drawable.ToBitmap(drawableSize);
                }

                _bitmaps = bitmaps;
            }

            public Bitmap GetImage(int exceededCount)
            {
                // Only positive counts have an image. HandleContainerUpdated never asks for zero
                // or less.
                if (exceededCount <= 0) throw new ArgumentException();
                // Counts of 10 or more share the image at index 0. Counts 1 through 9 each use the
                // image at their own index. For example, an exceeded value of 2 uses index 2, and
                // 11 uses index 0.
                if (exceededCount >= 10) return _bitmaps[0];

                return _bitmaps[exceededCount];
            }
        }

        /// <summary>
        /// Draws one badge bitmap at a fixed location. Count lets the layer tell whether a new
        /// update changes this badge.
        /// </summary>
        private class CountRenderer : IRenderer
        {
            [NotNull]
            private readonly Bitmap _bitmap;

            [NotNull]
            private readonly Paint _paint;

            private readonly AdornerLocation _location;

            public int Count { get; }

            public CountRenderer(int count, AdornerLocation location, [NotNull] Bitmap bitmap, [NotNull] Paint paint)
            {
                Count = count;
                _location = location;
                _bitmap = bitmap;
                _paint = paint;
            }

            public void Render(Canvas canvas)
            {
                // The badge is drawn at its bitmap's own size, with its top-left corner at the
                // stored location.
                canvas.DrawBitmap(_bitmap, _location.X, _location.Y, _paint);
            }
        }
    }
}
