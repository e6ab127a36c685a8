/*
 * Rotates banner ads inside an activity's ad container. Setup ties a service to the activity's
 * resume, pause and ad-hidden signals. Start either refreshes at once or schedules a timer.
 * RefreshAdvertisement fills a queue of providers, and SelectNextAndLoadAdvertisement tries them
 * in turn, moving to the next on Failed and scheduling the next refresh 30 seconds after Received.
 * Stop saves the time left on the timer so the next Start resumes it, and _lockObject guards the
 * timer and timing fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Reactive;
using JetBrains.Annotations;
using Android.Widget;
using Android.OS;
using System.IO;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Views;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Advertisement
{
    public class AdvertisementService : IDisposable
    {
        /// <summary>
        /// Wait between a Received impression and the next refresh.
        /// </summary>
        private static readonly TimeSpan _refreshInterval = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Requested ad size; the Five provider scales its view by the container width in dp over
        /// this width.
        /// </summary>
        private static readonly Size _adSizeForClient = new Size(320, 50);

        [NotNull]
        private readonly FrameLayout _adView;

        [NotNull]
        private readonly AdvertisementProviderGenerator _providerGenerator = new AdvertisementProviderGenerator();

        private AdvertisementProvider _currentProvider;

        /// <summary>
        /// Providers still to try in the current round; Failed dequeues the next one, and an empty
        /// queue starts a new round.
        /// </summary>
        [NotNull]
        private readonly Queue<AdvertisementProvider> _pickedProviders = new Queue<AdvertisementProvider>();

        /// <summary>
        /// Absolute due time of the pending refresh timer, which Stop uses to work out the time
        /// left.
        /// </summary>
        private DateTimeOffset _nextRefresh;

        /// <summary>
        /// Time left that Stop saves and Start uses; zero means refresh immediately.
        /// </summary>
        private TimeSpan _delayForNextRefresh;

        /// <summary>
        /// Holds the current provider's subscriptions and cancellation; assigning a new value
        /// disposes the old one, which silences the previous provider.
        /// </summary>
        [NotNull]
        private readonly SerialDisposable _providerListener = new SerialDisposable();

        /// <summary>
        /// Holds the pending refresh timer; a non-null value tells Start that a refresh is already
        /// scheduled.
        /// </summary>
        [NotNull]
        private readonly SerialDisposable _adRotation = new SerialDisposable();

        [NotNull]
        private readonly object _lockObject = new object();

        private AdvertisementService([NotNull] FrameLayout adView)
        {
            _adView = adView;
        }

        /// <summary>
        /// On every resume, this follows IsAdHidden until the next pause, and Switch drops the
        /// stream from the previous resume. Hidden clears the service; visible creates one if there
        /// is none and starts it on the main thread, waiting for launch if the app has not launched
        /// yet. Each pause stops the service.
        /// </summary>
        public static void Setup([NotNull] IAdvertisementActivity activity)
        {
            var disposable = activity.OnResumeAsObservable
                .ObserveOn(TaskPoolScheduler.Default)
                .Select(a => GarvivikApplication.Current.UserContext.IsAdHidden
                    .TakeUntil(activity.OnPauseAsObservable))
                .Switch()
                .SubscribeWeakOnOriginalThread(isHidden =>
                {
                    async Task ApplyAdVisibilityAsync()
                    {
                        if (isHidden)
                        {
                            activity.ClearAdvertisementService();
                            return;
                        }

                        var service = activity.AdvertisementService;
                        if (service == null)
                        {
                            var adView = activity.GetAdView();
                            service = new AdvertisementService(adView);
                            activity.SetAdvertisementService(service);
                            activity.AddToLifetimeCleanable(service);
                        }

                        if (GarvivikApplication.Current.Initialization.IsLaunched)
                        {
                            await UIDispatcher.OnMainThread();
                            service.Start();
                        }
                        else
                        {
                            void HandlerLaunched()
                            {
                                async Task StartOnMainThreadAsync()
                                {
                                    await UIDispatcher.OnMainThread();
                                    // The service is read again at launch time, so a service
                                    // cleared in the meantime is not started.
                                    activity.AdvertisementService?.Start();
                                }

                                TaskExtensions.Forget(StartOnMainThreadAsync());
                            }

                            GarvivikApplication.Current.Initialization.RegisterHandlerOnLaunched(
                                HandlerLaunched);
                        }
                    }

                    TaskExtensions.Forget(ApplyAdVisibilityAsync());
                });

            activity.AddToLifetimeCleanable(disposable);

            var disposable2 = activity.OnPauseAsObservable.SubscribeWeakWithLogging(args =>
            {
                activity.AdvertisementService?.Stop();
            });

            activity.AddToLifetimeCleanable(disposable2);
        }

        public void Start()
        {
            using var _ = Profiler.Instance.CreateSession("AdvertisementService.Start");

            if (GarvivikApplication.Current.UserContext.IsAdHidden.Value)
            {
                return;
            }

            TimeSpan delayForNextRefresh;

            lock (_lockObject)
            {
                // A timer is already pending, so a repeated Start does not schedule a second
                // rotation.
                if (_adRotation.Disposable != null)
                {
                    return;
                }

                delayForNextRefresh = _delayForNextRefresh;
            }

            // If the activity was paused 12 s into a 30 s wait, 18 s is left and 18 s is
            // scheduled; a stored zero, as on the first Start, refreshes at once.
            if (delayForNextRefresh.TotalMilliseconds < 1)
            {
                RefreshAdvertisement();
            }
            else
            {
                ScheduleRefreshAdvertisement(delayForNextRefresh);
            }
        }

        public void Stop()
        {
            // Nothing has been loaded yet, so there is no timer or listener to stop.
            if (_currentProvider == null)
            {
                return;
            }

            lock (_lockObject)
            {
                // Clearing the listener cancels its token, so late status or rendering events from
                // the provider are ignored; the provider itself stays loaded.
                _adRotation.Disposable = null;
                _providerListener.Disposable = null;

                var now = GarvivikApplication.Current.Clock.Now().DateTimeOffset;
                _delayForNextRefresh = _nextRefresh - now;
                // A due time that has already passed clamps to zero, so the next Start refreshes
                // immediately.
                if (_delayForNextRefresh.TotalMilliseconds < 0)
                {
                    _delayForNextRefresh = TimeSpan.Zero;
                }
            }
        }

        private void ScheduleRefreshAdvertisement(TimeSpan delay)
        {
            lock (_lockObject)
            {
                // The saved remainder is used up here; _nextRefresh now carries the timing.
                _delayForNextRefresh = TimeSpan.Zero;
                _nextRefresh = GarvivikApplication.Current.Clock.Now().DateTimeOffset.Add(delay);
                // Replacing the SerialDisposable cancels any earlier timer, and the refresh is
                // dispatched to the UI thread because it changes views.
                _adRotation.Disposable = Observable.Timer(delay).SubscribeWeakWithLogging(_ =>
                    UIDispatcher.DispatchAndForget(() => RefreshAdvertisement()));
            }
        }

        private void RefreshAdvertisement()
        {
            // These early returns schedule no new timer, so rotation pauses until the next Start.
            if (!GarvivikApplication.Current.HasUserInitialized)
            {
                return;
            }

            if (GarvivikApplication.Current.UserContext.IsAdHidden.Value)
            {
                return;
            }

            if (_adView.Context == null)
            {
                return;
            }

            var providers = _providerGenerator.GetProviders(_adView.Context);
            // Each refresh starts a fresh round, so providers left over from the previous round
            // are dropped.
            _pickedProviders.Clear();
            foreach (var provider in providers)
            {
                _pickedProviders.Enqueue(provider);
            }

            SelectNextAndLoadAdvertisement();
        }

        private void SelectNextAndLoadAdvertisement()
        {
            // The previous ad's views are removed before its provider is unloaded, leaving the
            // container empty while the next ad loads.
            foreach (var child in _adView.EnumerateChildren())
            {
                _adView.RemoveView(child);
            }

            _currentProvider?.UnloadAdvertisement();

            if (!_pickedProviders.TryDequeue(out var newProvider))
            {
                // Every provider in this round has failed or none was queued, so a new round is
                // drawn.
                RefreshAdvertisement();
                return;
            }

            _currentProvider = newProvider;

            // Once _providerListener is replaced or cleared, this token marks the provider's
            // callbacks as stale; they check it because notifications already on their way can
            // still arrive.
            var cts = new CancellationTokenSource();

            var disposable1 = _currentProvider.Status.SubscribeWeakOnOriginalThread(status =>
            {
                if (cts.IsCancellationRequested)
                {
                    return;
                }

                switch (status)
                {
                    case AdvertisementProvider.ProviderState.Initial:
                    case AdvertisementProvider.ProviderState.Loading:
                        break;
                    case AdvertisementProvider.ProviderState.Received:
                        {
                            var providerName = _currentProvider.ProviderName;
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new AdImpression(providerName));
                            ScheduleRefreshAdvertisement(_refreshInterval);
                        }
                        break;
                    case AdvertisementProvider.ProviderState.Failed:
                        // Moving on is posted to the dispatcher instead of running inside the
                        // status callback; the token is checked again because Stop or another
                        // selection may run first.
                        UIDispatcher.DispatchAndForget(() =>
                        {
                            if (cts.IsCancellationRequested)
                            {
                                return;
                            }

                            SelectNextAndLoadAdvertisement();
                        });
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(status), status, null);
                }
            });

            var disposable2 = _currentProvider.RenderingRequested.SubscribeWeakWithLogging(renderer =>
            {
                if (cts.IsCancellationRequested)
                {
                    return;
                }

                if (_adView.Context == null)
                {
                    return;
                }

                renderer.RenderAd(_adView, _adView.Context);
            });

            // Assigning here disposes the previous provider's subscriptions and cancels its token.
            _providerListener.Disposable = StableCompositeDisposable.Create(
                disposable1,
                disposable2,
                Disposable.Create(() => cts.Cancel()));

            // Loading starts only after both subscriptions exist, because RenderingRequested does
            // not replay and the premium plan provider raises status and requests rendering
            // synchronously inside this call.
            _currentProvider.BeginLoadAdvertisement(_adSizeForClient, _adView.Context);
        }

        /// <summary>
        /// Unlike Stop, this also unloads the current provider and forgets it, so a later Stop
        /// returns early.
        /// </summary>
        public void Dispose()
        {
            _providerListener.Dispose();
            _adRotation.Dispose();
            _currentProvider?.UnloadAdvertisement();
            _currentProvider = null;
        }
    }
}
