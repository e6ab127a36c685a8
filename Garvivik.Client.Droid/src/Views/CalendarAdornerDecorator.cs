/*
 * Drives a set of calendar adorner layers from a scrolling view. A concrete subclass builds the
 * layers through CreateLayersAsync, and that must finish before InitializeAsync, Update or Handle
 * reads _layers. InitializeAsync sets up several things in parallel: layer listeners, input
 * handler registration, and viewport changes that are mapped to a date term and pushed to the
 * cache and to every layer. It also adds a sampled collection pass and cache reloads on calendar
 * restart. The resulting disposables share one CompositeDisposable that Dispose releases, and
 * input goes to the layers from last to first until one yields an event for EventOccured.
 */
using Android.Graphics;
using Android.Views;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Adapts a ReportingScrollView so its viewport stream can serve as the IScrollViewer the
    /// decorator reads.
    /// </summary>
    public class ScrollViewWrapper : IScrollViewer
    {
        public IReadOnlyReactiveProperty<AdornerRect> Viewport { get; }

        public ScrollViewWrapper(ReportingScrollView scrollView)
        {
            // Each reported rectangle becomes an AdornerRect, and the read-only reactive property
            // keeps the latest one so Update() can read Viewport.Value synchronously.
            Viewport = scrollView.ViewPort.Select(x => AdornerRect.FromRect(x)).ToReadOnlyReactiveProperty();
        }
    }

    public abstract class CalendarAdornerDecorator : IDisposable, IAdornerInputHandler
    {
        /// <summary>
        /// Each layer kind has its own bit, so several kinds can be combined in one value such as
        /// VisibleLayers.
        /// </summary>
        [Flags]
        public enum LayerTypes
        {
            None = 0, // invalid flag
            Background = 0b0000_0001,
            MonthNumber = 0b0000_0010,
            Date = 0b0000_0100,
            Rokuyo = 0b0000_1000,
            Ruling = 0b0001_0000,
            Band = 0b0010_0000,
            Highlight = 0b0100_0000,
            Stamp = 0b1000_0000,
            Count = 0b0001_0000_0000,
        }

        /// <summary>
        /// Static and shared by all decorators; by default every flag defined above is set, Count
        /// included.
        /// </summary>
        public static LayerTypes VisibleLayers = LayerTypes.Background
                                               | LayerTypes.MonthNumber
                                               | LayerTypes.Date
                                               | LayerTypes.Rokuyo
                                               | LayerTypes.Ruling
                                               | LayerTypes.Band
                                               | LayerTypes.Highlight
                                               | LayerTypes.Stamp
                                               | LayerTypes.Count
            ;

        protected ICalendarAdornerViewModel ViewModel { get; set; }
        private readonly IScrollViewer _scrollViewer;
        private readonly ICalendarAdornerLayerSurfaceContainer _layerSurfaceContainer;
        protected ICalendarAdornerLayerSurfaceContainer LayerSurfaceContainer => _layerSurfaceContainer;
        private IReadOnlyList<ICalendarAdornerLayer> _layers;
        protected IAdornerSizeProvider SizeProvider { get; }
        protected AdornerBandParameters BandParameters { get; }

        /// <summary>
        /// Handle raises this with the event of the layer that accepted an input.
        /// </summary>
        public IObservable<ICalendarAdornerEvent> EventOccured => _eventOccured;
        /// <summary>
        /// The subject is created on first access, so Update publishes only once something has
        /// asked for this stream.
        /// </summary>
        public IObservable<Unit> ViewPortChanged => _viewPortChanged ?? (_viewPortChanged = new Subject<Unit>());

        /// <summary>
        /// Holds everything released on Dispose: container cleanup, the subscriptions from
        /// InitializeAsync and the view-model cache when it is disposable.
        /// </summary>
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private readonly Subject<ICalendarAdornerEvent> _eventOccured = new Subject<ICalendarAdornerEvent>();
        private Subject<Unit> _viewPortChanged;


        protected CalendarAdornerDecorator(ICalendarAdornerViewModel viewModel
                                         , IScrollViewer scrollViewer
                                         , ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer
                                         , IAdornerSizeProvider sizeProvider
                                         , AdornerBandParameters bandParameters
                                          )
        {
            ViewModel = viewModel;
            _scrollViewer = scrollViewer;
            _layerSurfaceContainer = layerSurfaceContainer;
            // Cleanup is registered here rather than in InitializeAsync, so it runs on Dispose
            // even if initialization never happened.
            if (_layerSurfaceContainer is ICleanable cleanable)
            {
                _lifetimeDisposables.Add(Disposable.Create(() => cleanable.Cleanup()));
            }
            SizeProvider = sizeProvider;
            BandParameters = bandParameters;
        }

        protected abstract Task<ICalendarAdornerLayer[]> CreateLayersAsync(ICalendarAdornerLayerSurfaceContainer layerSurfaceContainer);

        /// <summary>
        /// The order of the returned layers sets the update order and, reversed, the input priority
        /// in Handle.
        /// </summary>
        protected async Task CreateLayersAsync()
        {
            _layers = await CreateLayersAsync(_layerSurfaceContainer).ConfigureAwait(false);
        }

        /// <summary>
        /// The five setup tasks run at once; WhenAll returns their disposables in argument order,
        /// and each one joins the lifetime set.
        /// </summary>
        protected async Task InitializeAsync()
        {
            var lifetimeDisposables = await Task.WhenAll(
                RegisterLayerListenersAsync(),
                Task.Run(() =>
                {
                    _layerSurfaceContainer.InputProvider.RegisterHandler(this);
                    return Disposable.Create(() => _layerSurfaceContainer.InputProvider.UnregisterHandler());
                }),
                Task.Run(() =>
                {
                    // Mapping runs on the task pool; DistinctUntilChanged on Start means scrolling
                    // that keeps the same start date triggers no update.
                    return _scrollViewer.Viewport
                        .ObserveOn(TaskPoolScheduler.Default)
                        .Select(x => SizeProvider.GetTerm(x))
                        .DistinctUntilChanged(it => it.Start)
                        .SubscribeWeakOnOriginalThread(term =>
                        {
                            Update(term);
                        }
                            , ex =>
                            {
                                Logger.Warn($"ViewPort の処理で例外が発生しました。{ex}");
                            }
                        );
                }),
                Task.Run(() => _scrollViewer.Viewport
                                            .Sample(TimeSpan.FromMilliseconds(5000))
                                            .SubscribeWeakOnOriginalThread(x =>
                                            {
                                                Surplus();
                                            })),
                Task.Run(() => GarvivikApplication.Current.Calendar
                                                .Restarted
                                                .SubscribeWeak(_ => ViewModel.Cache.Reload())
                                           ))
                                           .ConfigureAwait(false);
            foreach (var it in lifetimeDisposables)
            {
                _lifetimeDisposables.Add(it);
            }
            // The cache is disposed with the decorator only when it implements IDisposable.
            if (ViewModel.Cache is IDisposable cache)
            {
                _lifetimeDisposables.Add(cache);
            }
        }

        /// <summary>
        /// Picks the weekly layer implementation from the surface's runtime type; both kinds get
        /// the same SizeProvider and core.
        /// </summary>
        protected ICalendarAdornerLayer CreateWeeklyLayer(ICalendarAdornerLayerSurface surface
                                                        , IWeeklyAdornerLayerCore core)
        {
            switch (surface)
            {
                case CalendarAdornerLayerView view:
                    return new ViewBasedWeeklyAdornerLayer(view, SizeProvider, core);
                case CalendarAdornerLayerRenderNode renderNode:
                    return new RenderNodeBasedWeeklyAdornerLayer(renderNode, SizeProvider, core);
                default:
                    // 非対応の Surface が渡された場合は、実装を追加するなり対応を検討する
                    throw new NotSupportedException($"Layer surface {surface.GetType().Name} is not supported.");
            }
        }

        /// <summary>
        /// Recomputes the term from the current viewport value and applies it unconditionally,
        /// bypassing the DistinctUntilChanged filter of the subscription.
        /// </summary>
        protected void Update()
        {
            var term = SizeProvider.GetTerm(_scrollViewer.Viewport.Value);
            Update(term);
        }

        /// <summary>
        /// The cache moves to the new start date before the layers see the term, and
        /// ViewPortChanged fires last, after every layer has its new viewport.
        /// </summary>
        private void Update(UserTerm term)
        {
            ViewModel.Cache.ChangeDate(term.Start);
            foreach (var it in _layers)
            {
                it.ChangeViewport(term);
            }
            _viewPortChanged?.OnNext(Unit.Default);
        }

        /// <summary>
        /// Called from the sampled viewport stream; calls Collect on every layer in list order.
        /// </summary>
        private void Surplus()
        {
            foreach (var it in _layers)
            {
                it.Collect();
            }
        }

        public virtual void Dispose()
        {
            _lifetimeDisposables.Dispose();
        }

        /// <summary>
        /// Layers are asked from last to first. The first non-null event is published and ends the
        /// search with true, and false means no layer produced an event.
        /// </summary>
        public bool Handle(AdornerInputType inputType, AdornerLocation location)
        {
            foreach (var it in _layers.Reverse())
            {
                var evtArgs = it.GetEventOrNull(inputType, location);
                if (evtArgs != null)
                {
                    _eventOccured.OnNext(evtArgs);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each layer registers its listeners on the thread pool in parallel, and the returned
        /// disposables are combined so one Dispose releases all of them.
        /// </summary>
        private async Task<IDisposable> RegisterLayerListenersAsync()
        {
            var tasks = _layers.Select(layer => Task.Run(() => layer.RegisterListeners()));
            var lifetimeDisposables = await Task.WhenAll(tasks).ConfigureAwait(false);
            return StableCompositeDisposable.Create(lifetimeDisposables);
        }
    }
}
