/*
 * Turns band data from the update source into band renderers for each week, caches them by week
 * and forwards each newly built set as a rendering request. Updates other than removals are
 * handled on the task pool. Each week's bands are limited to the allowed step count, sorted and
 * mapped to rectangles using the size provider and the band parameters. The result replaces that
 * week's cached entry, so TryGetRenderers can serve weeks that scroll into view later. The set
 * then passes through a rendering request buffer whose output is raised through the base class's
 * RequestRendering. RegisterListeners creates the buffer and both subscriptions, and disposing its
 * result ends them.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using MessagePack;
using MessagePack.Resolvers;
using Nito.AsyncEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Views.Calendar;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Views
{
    public class WeeklyAdornerBandAdornerLayerCore : WeeklyAdornerLayerCoreBase
    {
        #region Fields

        /// <summary>
        /// Created in RegisterListeners. It collects (week, renderers) pairs and hands them back in
        /// batches, which are then raised as rendering requests.
        /// </summary>
        private RenderingRequestBuffer<(UserWeek, WeeklyLayerCachedRenderers)> _renderingRequestBuffer;
        private readonly AdornerBandParameters _bandParameters;
        private readonly IMaxBandStepsSource _maxBandStepsSource;
        /// <summary>
        /// Holds the latest renderers for each week. Each update overwrites that week's entry, and
        /// TryGetRenderers reads from here.
        /// </summary>
        private readonly ConcurrentDictionary<UserWeek, WeeklyLayerCachedRenderers> _knownBands = new();

        private readonly IObservable<BandAdornerData> _updateSource;

        #endregion

        public WeeklyAdornerBandAdornerLayerCore(
            IAdornerSizeProvider sizeProvider,
            AdornerBandParameters bandParameters,
            IMaxBandStepsSource maxBandStepsSource,
            IObservable<BandAdornerData> updateSource)
            : base(sizeProvider)
        {
            _bandParameters = bandParameters;
            _maxBandStepsSource = maxBandStepsSource;
            _updateSource = updateSource;
        }

        public override IDisposable RegisterListeners()
        {
            _renderingRequestBuffer = new RenderingRequestBuffer<(UserWeek, WeeklyLayerCachedRenderers)>();
            var resultSubscription = _renderingRequestBuffer.RenderingRequested.SubscribeWeakOnOriginalThread(args =>
            {
                // A batch may hold several entries for the same week. Keying by week raises at
                // most one request per week in each batch.
                var valuesByWeek = args.Values.ToDistinctedDictionary(x => x.Item1, x => x.Item2);
                foreach (var (week, renderer) in valuesByWeek)
                {
                    RequestRendering(week, renderer, args.IsUrgent);
                }
            });

            // Removal events are skipped. The rest are delivered on the task pool, so building
            // renderers does not run on the thread that publishes the updates.
            var updatesSubscription = _updateSource
                .Where(x => x.Event != CalendarAdornerContainerEvent.Remove)
                .ObserveOn(TaskPoolScheduler.Default)
                .SubscribeWeakOnOriginalThread(HandleBandUpdated);

            return StableCompositeDisposable.Create(resultSubscription, updatesSubscription);
        }

        public override bool TryGetRenderers(UserWeek week, out WeeklyLayerCachedRenderers renderers)
        {
            return _knownBands.TryGetValue(week, out renderers);
        }


        private void HandleBandUpdated(BandAdornerData args)
        {
            foreach (var weekBands in args.Bands)
            {
                UpdateWeek(weekBands, args.IsUrgent);
            }
        }

        private void UpdateWeek(WeekBandData data, bool isUrgent)
        {
            // Steps start at zero here. With MaxBandSteps at 3 the limit is 2, so steps 0, 1 and 2
            // are kept and step 3 and above are dropped.
            var maximumBandSteps = _maxBandStepsSource.MaxBandSteps.Value - 1;
            var bands = data.Bands
                .Where(x => x.Step <= maximumBandSteps)
                .OrderBy(x => x.Start.Date)
                .ThenBy(x => x.Step)
                .ToArray();

            var renderers = new BandRenderer[bands.Length];
            for (var i = 0; i < bands.Length; i++)
            {
                var band = bands[i];
                renderers[i] = BandToRenderer(band);
            }

            BandRenderer BandToRenderer(CalendarBand band)
            {
                // Bands stack downward by step. With an offset of 20 and a band height of 10, step
                // 2 gets top 40 and bottom 49.
                var top = _bandParameters.DayRectToFirstBandOffset + _bandParameters.BandHeight * band.Step;
                var bottom = top + _bandParameters.BandHeight - 1;
                // The horizontal extent runs from the left edge of the start day's rect to the
                // right edge of the end day's rect. A multi-day band therefore spans every day in
                // between.
                var left = SizeProvider.GetRect(band.Start.Date).Left;
                var right = SizeProvider.GetRect(band.End.Date).Right;
                return BandRenderer.Create(
                    band,
                    AdornerRect.FromLTRB(left, top, right, bottom),
                    _bandParameters);
            }

            var cachedRenderers =
                new WeeklyLayerCachedRenderers(renderers, GarvivikApplication.Current.Clock.RealNow().DateTimeOffset);
            // The cache is updated before the request is sent. A week that comes into view later
            // can then pick up these renderers through TryGetRenderers.
            _knownBands[data.Week] = cachedRenderers;
            _renderingRequestBuffer?.RequestRendering((data.Week, cachedRenderers), isUrgent);

            // Once a week reports its data as loaded, the time-to-first-view profiler session is
            // cleared and then disposed. Because the property is cleared first, later updates skip
            // this block.
            if (PlatformGarvivikApplication.Current.TimeToFirstViewProfilerSession is not null && data.IsDataLoaded)
            {
                var disposed = PlatformGarvivikApplication.Current.TimeToFirstViewProfilerSession;
                PlatformGarvivikApplication.Current.TimeToFirstViewProfilerSession = null;
                disposed?.Dispose();
            }
        }
    }
}
