/*
 * A horizontal calendar page view that owns an adorner layer surface, binds a per-page view model
 * to it, and raises item creation, stamp edit and stamp delete requests as observables. The
 * expected order is Initialize to supply height and profiler, then Prepare to obtain a
 * cancellation token, then BindAsync with that token; Clean or Cleanup tears a binding down.
 * BindAsync builds a size provider and view model and subscribes to host and balloon events on a
 * worker task. It then waits until the view model reports prepared and CurrentRect has emitted,
 * creates the adorner decorator, and routes its events back to this page as the event handler. Two
 * serial disposables hold the current binding's cancellation and subscriptions, so each new bind
 * replaces the previous one, and IsBound becomes true only at the end of a bind that was not
 * cancelled.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using JetBrains.Annotations;
using AndroidX.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.Views
{
    [Register("jp/co/garvivik/views/HorizontalCalendarPage")]
    [UsedImplicitly]
    public sealed class HorizontalCalendarPage : LayoutNotificationFrameLayout, IViewStateLifecycle,
        IStringResourceResolver, ICalendarAdornerEventHandler
    {
        /// <summary>
        /// Built once from the context; it computes the maximum band steps and is also handed to
        /// each adorner decorator.
        /// </summary>
        private readonly AdornerBandParameters _bandParameter;
        /// <summary>
        /// Added as a child once in the constructor and kept for the page's lifetime; a new binding
        /// clears its layers instead of replacing it.
        /// </summary>
        private readonly ViewBasedCalendarAdornerDecoratorSurface _layerSurfaceContainer;
        /// <summary>
        /// Set by Initialize and 0 before it; used as the forced layout height and as the size
        /// provider's height.
        /// </summary>
        private int _height;
        /// <summary>
        /// Holds the current binding's CompositeDisposable; assigning a new value or null disposes
        /// the previous one and so ends its subscriptions.
        /// </summary>
        private readonly SerialDisposable _bindingDisposable = new SerialDisposable();
        /// <summary>
        /// Holds a disposable that cancels the token source made by Prepare, so clearing or
        /// replacing it cancels any BindAsync still running with that token.
        /// </summary>
        private readonly SerialDisposable _bindingCancellation = new SerialDisposable();
        private IProfilerSession? _profilerSession;
        private IThemeProvider? _themeProvider;
        /// <summary>
        /// Stored only once a bind gets past cancellation after creation; CleanCore disposes it.
        /// </summary>
        private HorizontalCalendarAdornerDecorator? _adornerDecorator;

        /// <summary>
        /// Replaced on every BindAsync and null until the first one.
        /// </summary>
        public HorizontalCalendarSizeProvider SizeProvider { get; private set; } = default!;

        public HorizontalCalendarPage(Context context) : this(context, null)
        {
        }

        public HorizontalCalendarPage(Context context, IAttributeSet? attrs) : this(context, attrs, 0)
        {
        }

        public HorizontalCalendarPage(Context context, IAttributeSet? attrs, int defStyleAttr) : this(context, attrs,
            defStyleAttr, 0)
        {
        }

        /// <summary>
        /// Every shorter constructor chains here, so the band parameters and the layer surface
        /// exist whatever inflation path is used.
        /// </summary>
        public HorizontalCalendarPage(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(
            context, attrs, defStyleAttr, defStyleRes)
        {
            _bandParameter = new AdornerBandParameters(context);
            _layerSurfaceContainer = new ViewBasedCalendarAdornerDecoratorSurface(Context);
            AddView(_layerSurfaceContainer);
        }

        private readonly Subject<ICalendarItemCreationParameter> _itemCreationRequested =
            new Subject<ICalendarItemCreationParameter>();

        private readonly Subject<Stamp> _stampEditRequested = new Subject<Stamp>();
        private readonly Subject<Stamp> _stampDeleteRequested = new Subject<Stamp>();

        public IObservable<ICalendarItemCreationParameter> ItemCreationRequested => _itemCreationRequested;
        public IObservable<Stamp> StampEditRequested => _stampEditRequested;
        public IObservable<Stamp> StampDeleteRequested => _stampDeleteRequested;

        /// <summary>
        /// Reset to false by CleanCore before any teardown, and set true only as the last step of
        /// BindAsync.
        /// </summary>
        private readonly ReactiveProperty<bool> _isBound = new ReactiveProperty<bool>(false);
        public IReadOnlyReactiveProperty<bool> IsBound => _isBound;

        /// <summary>
        /// Null until BindAsync creates it; SelectDateAsync and the stamp selection methods
        /// dereference it, so they may run only after a bind has started.
        /// </summary>
        public HorizontalCalendarPageViewModel ViewModel { get; private set; } = default!;

        public override ViewGroup.LayoutParams? LayoutParameters
        {
            get => base.LayoutParameters;
            set
            {
                // Whatever height the parent supplies is replaced with _height, so the page's
                // height comes from Initialize; if params are assigned before Initialize the
                // height is 0.
                if (value != null) value.Height = _height;
                base.LayoutParameters = value;
            }
        }

        public void Initialize(int height, IProfilerSession? profilerSession)
        {
            _height = height;
            _profilerSession = profilerSession;
        }


        /// <summary>
        /// Cancels any earlier binding through CleanCore(true), then registers a fresh token
        /// source; the returned token is meant for the next BindAsync.
        /// </summary>
        public CancellationToken Prepare()
        {
            CleanCore(true);
            var cts = new CancellationTokenSource();
            // Disposing this slot, by the next Prepare or by Clean, runs cts.Cancel.
            _bindingCancellation.Disposable = Disposable.Create(() => cts.Cancel());
            return cts.Token;
        }

        public async Task BindAsync(HorizontalCalendarPageInfo pageInfo, IThemeProvider themeProvider,
            IHorizontalCalendarPageHost pageHost, CancellationToken token)
        {
            // Checked both before and after the switch to the main thread, because cancellation
            // can happen while the switch is pending.
            if (token.IsCancellationRequested) return;
            await UIDispatcher.OnMainThread();
            if (token.IsCancellationRequested) return;

            // Passes false so earlier subscriptions and the decorator are dropped while this
            // token's cancellation registration stays in place.
            CleanCore(false);

            var bindingDisposable = new CompositeDisposable();
            _bindingDisposable.Disposable = bindingDisposable;
            _themeProvider = themeProvider;

            var userTerm = pageInfo.GetTerm();

            SizeProvider = new HorizontalCalendarSizeProvider(_layerSurfaceContainer, userTerm, _height);

            // The number of bands is limited by the smallest cell height the size provider reports
            // for this term.
            var bandStep = _bandParameter.GetMaxBandSteps(SizeProvider.GetMinCellHeight());

            ViewModel = new HorizontalCalendarPageViewModel(this, pageInfo, pageHost, bandStep);
            // Not awaited; readiness is observed through ViewModel.Prepared further down.
            ViewModel.InitializeAsync().Forget();

            var stampBalloon = this.FindById<StampBalloon>(Resource.Id.stampBalloon);

            // The subscriptions are made on the thread pool, and the task is awaited only after
            // the decorator exists, before adorner events are wired and IsBound is set.
            var subscriptionTask = Task.Run(() =>
            {
                pageHost.StampDeselectionRequested
                        .SubscribeWeakWithLogging(_ => DeselectStamp())
                        .AddTo(bindingDisposable);
                ViewModel.SelectedStamp
                         .Where(x => !x.HasValue)
                         .SubscribeWeakWithLogging(_ => stampBalloon.Hide())
                         .AddTo(bindingDisposable);
                stampBalloon.LeftButtonClicked
                            .SubscribeWeakWithLogging(_ =>
                            {
                                // The selection is read before DeselectStamp clears it; only a
                                // Select-type selection raises an edit, so a dragged stamp never
                                // does.
                                var stamp = ViewModel.SelectedStamp.Value;
                                DeselectStamp();
                                if (!stamp.HasValue) return;
                                if (stamp.Value.SelectionType != StampSelectionType.Select) return;
                                _stampEditRequested.OnNext(stamp.Value.Stamp);
                            })
                            .AddTo(bindingDisposable);
                stampBalloon.RightButtonClicked
                            .SubscribeWeakWithLogging(_ =>
                            {
                                var stamp = ViewModel.SelectedStamp.Value;
                                DeselectStamp();
                                if (!stamp.HasValue) return;
                                if (stamp.Value.SelectionType != StampSelectionType.Select) return;
                                _stampDeleteRequested.OnNext(stamp.Value.Stamp);
                            })
                            .AddTo(bindingDisposable);
            });

            if (token.IsCancellationRequested) return;

            // Completes on the first moment Prepared is true and CurrentRect has produced at least
            // one value.
            await ViewModel.Prepared
                           .Where(x => x)
                           .CombineLatest(CurrentRect, (_, __) => Unit.Default)
                           .FirstAsync()
                           .ToTask()
                           .ConfigureAwait(false);
            // ConfigureAwait(false) may resume on a worker thread, so control returns to the main
            // thread before touching views.
            await UIDispatcher.OnMainThread();
            if (token.IsCancellationRequested) return;

            var adornerDecorator = await HorizontalCalendarAdornerDecorator.CreateAsync(ViewModel,
                new FixedScrollViewer(),
                _layerSurfaceContainer,
                SizeProvider, _bandParameter).ConfigureAwait(false);
            await UIDispatcher.OnMainThread();
            // A decorator created after cancellation is disposed here, since it is not yet in
            // _adornerDecorator where CleanCore would find it.
            if (token.IsCancellationRequested)
            {
                adornerDecorator.Dispose();
                return;
            }
            _adornerDecorator = adornerDecorator;

            await subscriptionTask;
            if (token.IsCancellationRequested) return;

            // Each adorner event is handled with this page as its handler and is not awaited.
            adornerDecorator.EventOccured
                     .SubscribeWeakWithLogging(x => x.HandleAsync(this).Forget())
                     .AddTo(bindingDisposable);

            _isBound.Value = true;
        }

        public void Clean()
        {
            CleanCore(true);
        }

        /// <summary>
        /// cancelBinding is false only inside BindAsync, where the live token must not be
        /// cancelled; IsBound drops before teardown so observers never see a bound page without
        /// subscriptions.
        /// </summary>
        private void CleanCore(bool cancelBinding)
        {
            if (cancelBinding) _bindingCancellation.Disposable = null;
            _isBound.Value = false;
            _bindingDisposable.Disposable = null;
            _adornerDecorator?.Dispose();
            _adornerDecorator = null;
            _layerSurfaceContainer.ClearLayers();
            _themeProvider = null;
        }

        public override void Cleanup()
        {
            Clean();
        }

        string IStringResourceResolver.Resolve([StringRes] int stringResourceId)
        {
            return Context.GetString(stringResourceId);
        }

        /// <summary>
        /// The type name serves as the state key, so every instance of this page shares one key.
        /// </summary>
        string IViewStateLifecycle.StateHolderKey => GetType().Name;


        /// <summary>
        /// Both streams never emit, so this page saves and restores no instance state.
        /// </summary>
        IObservable<Bundle> IViewStateLifecycle.SaveInstanceState => Observable.Never<Bundle>();
        IObservable<Bundle> IViewStateLifecycle.RestoreInstanceState => Observable.Never<Bundle>();

        IProfilerSession? IViewStateLifecycle.ProfilerSession => _profilerSession;

        /// <summary>
        /// Runs synchronously and returns an already completed ValueTask.
        /// </summary>
        public ValueTask SelectDateAsync(UserDate date)
        {
            ViewModel.UpdateSelectedDate(date);
            return default;
        }

        public void ShowItemCreation(UserDate date)
        {
            // The date is wrapped as a monthly-calendar creation and converted before it is pushed
            // to ItemCreationRequested subscribers.
            var parameter = CalendarItemCreationHelper.ToCreationParameter(CalendarItemCreation.FromMonthlyCalendar(date));
            _itemCreationRequested.OnNext(parameter);
        }

        public void SelectStamp(Stamp stamp, AdornerLocation stampLocation)
        {
            var balloon = this.FindById<StampBalloon>(Resource.Id.stampBalloon);

            // Standalone stamps are shown as not deletable; every other stamp type is deletable.
            var isDeletable = stamp is not StandaloneStamp;

            var locationInView = new Point(stampLocation.X, stampLocation.Y);
            var drawRect = new Rect();
            // When no part of the page is visible, neither the balloon nor the selection changes.
            if (!GetLocalVisibleRect(drawRect)) return;

            // Uses the main color of the bound theme provider, or of the application's
            // forced-system theme when the page is unbound.
            var color = _themeProvider?.Current.Value.MainColor.ToAndroidColor()
                        ?? PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem.Current.Value.MainColor
                                                      .ToAndroidColor();
            balloon.Show(isDeletable, locationInView, drawRect, color);


            // Recorded as a Select selection, which the balloon buttons require; clearing it later
            // hides the balloon through the subscription made in BindAsync.
            ViewModel.UpdateSelectedStamp(new SelectedStamp(stamp, StampSelectionType.Select));
        }

        public void DeselectStamp()
        {
            ViewModel.UpdateSelectedStamp(null);
        }

        /// <summary>
        /// The image loads asynchronously inside the drag view; the Drag selection type keeps the
        /// balloon buttons from acting on this stamp.
        /// </summary>
        public ValueTask StartStampDraggingAsync(Stamp stamp, AdornerLocation tapLocation)
        {
            var dragView = this.FindById<DraggingStampView>(Resource.Id.draggingStampView);
            dragView.Show(stamp, StampHelper.LoadImageAsync(stamp, StampUsage.Dragging, null), CancellationToken.None);

            ViewModel.UpdateSelectedStamp(new SelectedStamp(stamp, StampSelectionType.Drag));

            return default;
        }

        /// <summary>
        /// Runs synchronously and, unlike StartStampDraggingAsync, leaves the view model's
        /// selection unchanged.
        /// </summary>
        public void StartStampPlacingAsync(GarvivikStamp stamp)
        {
            var dragView = this.FindById<DraggingStampView>(Resource.Id.draggingStampView);
            dragView.Show(stamp, StampHelper.LoadImageAsync(stamp, StampUsage.Dragging, null), CancellationToken.None);
        }

        /// <summary>
        /// The viewport is a constant zero rectangle, so the decorator sees a page that never
        /// scrolls.
        /// </summary>
        private class FixedScrollViewer : IScrollViewer
        {
            public IReadOnlyReactiveProperty<AdornerRect> Viewport { get; } =
                new ReactiveProperty<AdornerRect>(new AdornerRect(0, 0, 0, 0));
        }
    }
}
