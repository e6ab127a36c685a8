/*
 * Shows a vertically scrolling monthly calendar with stamp adornments, a date drawer in a bottom
 * sheet, and a floating button that scrolls back to today. SetupView puts an adorner surface,
 * whose height is cell height times week count, inside the scroll view and builds the decorator.
 * It then starts layer creation and most subscriptions on the thread pool. After the content
 * area's first layout it restores the saved scroll, waits for the adorner cache, the layers and
 * the subscriptions, and then completes the task that outside transitions wait on. The view
 * model's drawer state drives scrolling and the bottom sheet, and the sheet's callbacks write the
 * drawer visibility back. Stamp selection, drag and drop, and the move and delete dialogs all go
 * through the view model, and the results of dialogs and child screens come back through handlers
 * registered in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Garvivik.Client.Diagnostics;
using static Garvivik.Client.Droid.BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Serialization.Calendar;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;
using Nito.AsyncEx;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Besides the monthly calendar base, the fragment passes itself as the handler to each
    /// decorator event's HandleAsync, so the public date, stamp and creation methods below are the
    /// targets of those events. It also supports placing a stamp through IStampPlaceableFragment.
    /// </summary>
    public class VerticalCalendarFragment
        : MonthlyCalendarFragmentBase<VerticalCalendarFragment.Args, VerticalCalendarViewModel>,
            ICalendarAdornerEventHandler,
            IStampPlaceableFragment
    {
        /// <summary>
        /// The flag is static and writable, so changing it affects every instance whose SetupView
        /// runs afterwards. A RenderNode surface is used only when this is true, the API level is
        /// 29 or higher and the view is hardware accelerated; in every other case the View-based
        /// surface is used.
        /// </summary>
        public static bool UseRenderNode = true;

        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// The task completes only at the end of OnLayoutedDuringSetupViewAsync. If a detach check
        /// returns earlier, it stays pending, and so does any transition awaiting it.
        /// </summary>
        private Task LayoutCompleted => _layoutCompletedSource.Task;

        private LayoutNotificationFrameLayout ContentArea { get; set; }

        /// <summary>
        /// A new source is created in each OnViewCreatedCore, so a recreated view starts with an
        /// uncompleted task.
        /// </summary>
        private TaskCompletionSource<Unit> _layoutCompletedSource;

        private ReportingScrollView ScrollView { get; set; }

        /// <summary>
        /// The size provider is assigned only inside SetupView's container creation. Until then it
        /// is null, which is why every scroll, drag and date method checks it first.
        /// </summary>
        private VerticalCalendarSizeProvider _sizeProvider;
        /// <summary>
        /// Built on the thread pool in OnViewCreatedCore; SetupView blocks on Result to read the
        /// maximum band steps and to create the decorator.
        /// </summary>
        private Task<AdornerBandParameters> _bandParameters;

        private VerticalCalendarAdornerDecorator _adornerDecorator;

        private BackToToday BackToToday { get; set; }
        /// <summary>
        /// The scroll Y of the top of today's cell, set after the first layout and whenever Today
        /// changes. DetermineShouldBackToTodayVisible compares ScrollY against it.
        /// </summary>
        private float _presentingTodayScrollY;
        /// <summary>
        /// A distance in pixels: the button counts today as shown when ScrollY is less than this
        /// far from today's top.
        /// </summary>
        private const float _presentingTodayTolerance = 3;

        /// <summary>
        /// Created on the thread pool in OnViewCreatedCore. Callers read Result, which blocks until
        /// the callback has been built and attached to the behavior.
        /// </summary>
        private Task<BottomSheetCallback> _bottomSheetCallback;

        private CalendarDrawer _drawer;
        protected override CalendarDrawer Drawer => _drawer;

        private Task<ScrollViewWrapper> _scrollViewWrapper;

        /// <summary>
        /// Holds the one-shot first-layout subscription from OnEnteredImpl. Assigning a new value
        /// disposes the old one, and OnLeavingImpl assigns null to cancel a wait that has not fired
        /// yet.
        /// </summary>
        private readonly SerialDisposable _apparentDisposable = new SerialDisposable();

        protected override bool RequireReloadOnResumed => false;

        public override CalendarPerspectiveType PerspectiveType => CalendarPerspectiveType.Monthly;

        protected override int LayoutResource => Resource.Layout.fragment_vertical_calendar;

        protected override int AdjustTargetId => Resource.Id.linkButton;

        /// <summary>
        /// OnViewCreatedCore replaces this instance, so each view gets a new listener. SetupView
        /// subscribes to whichever instance is current by then.
        /// </summary>
        private ObservableDragListener _dragListener = new ObservableDragListener();

        /// <summary>
        /// Packs the start date and the drawer flag into Args; InitializeViewModel reads them back
        /// when the view model is set up.
        /// </summary>
        public static VerticalCalendarFragment CreateInstance(UserDate initialDate, bool showDrawer) =>
            new Args()
                {
                    InitialDate = initialDate,
                    ShowDrawer = showDrawer,
                }
                .CreateFragment();

        public VerticalCalendarFragment()
        {
            // Registered in the constructor, so the handlers exist whenever a result from a
            // creation screen, editor or stamp dialog is delivered.
            RegisterOnViewResult<CalendarItemCreationResult>(
                async x =>
                {
                    switch (x.Value)
                    {
                        case CalendarItemCreationResult.Saved saved:
                            // A save with no message needs no notification.
                            if (string.IsNullOrEmpty(saved.Message)) break;

                            // The notification is pushed only once WaitForRunning reports success;
                            // otherwise the message is dropped.
                            var success = await WaitForRunning();
                            if (!success) return;

                            GarvivikApplication.Current.GarvivikNotification.PushInfo(saved.Message);
                            break;
                        case CalendarItemCreationResult.StampPlacementCalled placement:
                            // The creation screen asked to place a stamp, so its creation state is
                            // handed on to stamp placement.
                            await ShowStampPlacement(placement.CreationState);
                            break;
                    }
                });

            RegisterOnViewResult<ScheduleEditResult>(
                async x =>
                {
                    // The schedule and task editor results are handled the same way: a cancel or
                    // an empty message ends the handler, and any other message is shown once the
                    // fragment is running.
                    if (x.IsCanceled) return;
                    if (string.IsNullOrEmpty(x.Message)) return;

                    var success = await WaitForRunning();
                    if (!success) return;

                    GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
                });

            RegisterOnViewResult<TaskEditResult>(
                async x =>
                {
                    if (x.IsCanceled) return;
                    if (string.IsNullOrEmpty(x.Message)) return;

                    var success = await WaitForRunning();
                    if (!success) return;

                    GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
                });

            RegisterOnViewResult<StampMoveSelectionDialog.Result>(
                async x =>
                {
                    // Cancelling the scope choice clears the stamp selection and leaves the stamp
                    // where it was.
                    if (x.IsCanceled)
                    {
                        ViewModel.UpdateSelectedStamp(null);
                        return;
                    }

                    // SelectedIndex indexes the same Scopes list that DeleteStamp or the drop
                    // handler put into the dialog parameters.
                    var selectedScope = x.Parameter.Scopes[x.SelectedIndex];
                    var moveResult = await ViewModel.MoveStampAsync(x.Parameter.StampIdKey,
                        x.Parameter.Date,
                        x.Parameter.Position,
                        selectedScope);

                    // The awaited move may resume off the UI thread, so the handler switches back
                    // before showing a message. The selection is cleared whether or not the move
                    // succeeded.
                    await UIDispatcher.OnMainThread();
                    moveResult.DisplayMessageIfNeeded(this);

                    ViewModel.UpdateSelectedStamp(null);
                });

            RegisterOnViewResult<StampDeleteConfirmationDialog.Result>(
                async x =>
                {
                    if (x.IsCanceled) return;

                    // When a scope must be chosen, the selection dialog opens instead, and its
                    // result comes back to the StampDeleteSelectionDialog handler below.
                    if (x.Parameter.RequireSelection)
                    {
                        var parameters = new StampDeleteSelectionDialog.Parameters
                                         {
                                             StampIdKey = x.Parameter.StampIdKey,
                                             OriginDate = x.Parameter.OriginDate,
                                             Scopes = x.Parameter.SelectableScopes,
                                         };
                        await StampDeleteSelectionDialog.Create(parameters).ShowAsync(this);
                        return;
                    }

                    // Without a scope selection, the delete runs with the Only scope (this stamp alone).
                    var deleteResult = await ViewModel.DeleteStampAsync(x.Parameter.StampIdKey, RoutineApplicableScope.Only);


                    await UIDispatcher.OnMainThread();
                    deleteResult.DisplayMessageIfNeeded(this);
                });

            RegisterOnViewResult<StampDeleteSelectionDialog.Result>(
                async x =>
                {
                    if (x.IsCanceled) return;

                    // The chosen scope is passed to the delete in place of the fixed Only scope
                    // used after a plain confirmation.
                    var selectedScope = x.Parameter.Scopes[x.SelectedIndex];

                    var deleteResult = await ViewModel.DeleteStampAsync(x.Parameter.StampIdKey, selectedScope);

                    await UIDispatcher.OnMainThread();
                    deleteResult.DisplayMessageIfNeeded(this);
                });

            RegisterOnViewResult<ImageDetailResult>(
                async (result) =>
                {
                    // An attachment is deleted only when the detail screen reports a delete, the
                    // file has an attachment id and serialized item parameters came back; any
                    // other result is ignored.
                    if (!result.IsDelete) return;

                    if (!result.DeleteTargetFile.AttachmentFileId.HasValue) return;

                    if (result.SerializedParameters is null) return;

                    async Task Execute(ICalendarDrawerViewModel vm)
                    {
                        // The serialized parameters are turned back into the calendar item
                        // parameters that identify which item owns the attachment.
                        await vm.DeleteAttachmentFileAsync(
                            BundleSerializer.Deserialize<ICalendarItemParameters>(result.SerializedParameters),
                            result.DeleteTargetFile.AttachmentFileId.Value
                        );
                    }

                    await Execute(ViewModel);
                });
        }

        protected override void OnViewCreatedCore(FragmentOnViewCreatedArgs args)
        {
            // The profiling session is optional; with no ProfilerSession, the null-conditional
            // call yields null and nothing is profiled.
            using var session = ProfilerSession?.CreateChildSession("OnViewCreatedCore", PlatformProfilerCategory.CustomViewLifecycle);

            // A detached fragment returns here with none of the fields below assigned, so later
            // code has to cope with them being null.
            if (!this.IsAttached("Fragment がアタッチされていません")) return;

            _bandParameters = Task.Run(() => new AdornerBandParameters(RequireContext()));

            _bottomSheetCallback = Task.Run(
                () =>
                {
                    // The drawer view is looked up from the thread pool and gets its bottom sheet
                    // behavior there; the callback is attached before the task returns.
                    var drawer = View.FindById<CalendarDrawer>(Resource.Id.drawer);
                    var behavior = CalendarDrawerBottomSheetBehavior.From(drawer);
                    var callback = new BottomSheetCallback(this, drawer, behavior);
                    behavior.AddBottomSheetCallback(callback);

                    return callback;
                });

            // The scroll view, button and content area are looked up on the calling thread; only
            // the scroll view wrapper is built in the background.
            ScrollView = View.FindById<ReportingScrollView>(Resource.Id.scrollView);
            _scrollViewWrapper = Task.Run(() => new ScrollViewWrapper(ScrollView));
            BackToToday = View.FindById<BackToToday>(Resource.Id.backToToday);
            ContentArea = View.FindById<LayoutNotificationFrameLayout>(Resource.Id.contentArea);

            _layoutCompletedSource = new TaskCompletionSource<Unit>();

            _drawer = View.FindById<CalendarDrawer>(Resource.Id.drawer);
            _dragListener = new ObservableDragListener();
            // When DragListenerView is null, no drag events reach the listener, and the Dragging
            // subscription in SetupView never fires.
            DragListenerView?.SetOnDragListener(_dragListener);

            Task.Run(() =>
            {
                // Drawer initialization is not awaited; OnViewCreatedCore goes on while it runs.
                this.InitializeDrawerView(this);
            }).Forget();

            // The base call comes last, after every field it may depend on has been assigned.
            base.OnViewCreatedCore(args);
        }

        protected override VerticalCalendarViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new VerticalCalendarViewModel(lifecycle);

        protected override void InitializeViewModel(VerticalCalendarViewModel viewModel, Args args)
        {
            // Initialization is not awaited. ShowDrawer true starts the drawer as Shown and false
            // as Hidden.
            viewModel.InitializeAsync(args.InitialDate, args.ShowDrawer ? DrawerVisibility.Shown : DrawerVisibility.Hidden).Forget();
        }

        protected override IEnumerable<IDisposable> GetApparentListeners()
        {
            if (ScrollView != null)
            {
                // This listener exists only when the scroll view was found. On each scroll event
                // it clears the stamp selection, recomputes the current date from the new offset
                // and updates the back-to-today button.
                yield return ScrollView.OnScrolled.SubscribeWeakWithLogging(
                    x =>
                    {
                        DeselectStamp();
                        UpdateCurrentDate(x.ScrollX, x.ScrollY);
                        DetermineShouldBackToTodayVisible();
                    });
            }
        }

        public override void OnMainAction()
        {
            ViewModel.UpdateSelectedStamp(null);

            // The item is created for the drawer's selected date, or for today when no date is
            // selected.
            var date = ViewModel.DrawerState.Value.SelectedDate ?? ViewModel.Today.Value;
            CalendarItemCreation
                .FromCenterAction(date, true)
                .ToCreationParameter()
                .ShowAsyncIfAttached(this, Context)
                .Forget();
        }

        public override void OnMainTabSelected()
        {
            base.OnMainTabSelected();

            if (ViewModel.DrawerState.Value.Visibility == DrawerVisibility.Expanded)
            {
                // Selecting the tab with the drawer expanded sets the filter to 1, with the same
                // id that OnSlide passes the live slide offset to.
                SetCalendarFilter(2131296576, 1);
            }
        }

        public override void OnMainTabDeselected()
        {
            base.OnMainTabDeselected();

            DeselectStamp();

            // Leaving the tab with the drawer shown or expanded sets the filter to -1 for that id.
            if (ViewModel.DrawerState.Value.Visibility != DrawerVisibility.Hidden)
            {
                SetCalendarFilter(2131296576, -1);
            }
        }

        public override void OnOutsiderTransition(CalendarTransitionOptions options)
        {
            // The transition runs in the background so the caller is not blocked while it waits
            // for layout.
            TransitAsync().Forget();

            async Task TransitAsync()
            {
                // Waiting for LayoutCompleted makes the new date and drawer state land after the
                // saved scroll has been restored and the adorner initialized, not before.
                await LayoutCompleted;

                var savedDrawerState = ViewModel.GetSavedDrawerState();

                // An explicit date in the options wins over the saved one. For example, with no
                // CurrentDate, a saved date D and no ShowDrawer, the drawer returns to D with its
                // saved visibility.
                var targetDate = options.CurrentDate ?? savedDrawerState.SelectedDate;
                if (targetDate.HasValue)
                {
                    await ViewModel.SetInitialDateAsync(targetDate.Value);
                }

                ViewModel.UpdateDrawerState(
                    new DrawerState(
                            targetDate,
                            options.ShowDrawer.Select(x => x ? DrawerVisibility.Shown : DrawerVisibility.Hidden)
                               ?? savedDrawerState.Visibility
                        ));

                // Saving here makes the applied state the one restored on the next entry.
                ViewModel.SaveDrawerState();
            }
        }

        public override void MoveTo(UserDate dateInterested)
        {
            // With the drawer hidden, the calendar only scrolls, and the drawer stays closed.
            if (ViewModel.DrawerState.Value.Visibility == DrawerVisibility.Hidden)
            {
                ScrollTo(dateInterested);
                return;
            }

            // With the drawer visible, including expanded, the state becomes Shown on the new
            // date. The DrawerState subscription then scrolls there and shows the sheet collapsed.
            ViewModel.UpdateDrawerState(new DrawerState(dateInterested, DrawerVisibility.Shown));
        }

        private void ApplyPaddingFromBottom()
        {
            // Nothing changes when no tab margin is available.
            var padding = GetTabTopMarginOrNull();
            if (!padding.HasValue) return;

            View.FindById<View>(Resource.Id.contents)
                .SetPadding(0, 0, 0, padding.Value);

            // The same bottom padding goes on both the contents and the scroll view.
            ScrollView?.SetPadding(0, 0, 0, padding.Value);
        }

        protected override void OnEnteredImpl()
        {
            using var session = ProfilerSession?.CreateChildSession("OnEnteredImpl", ProfilerCategory.Logics);

            // Whether layout has already happened is read on the calling thread, before the
            // background work starts, so both paths act on the same answer.
            var isLayouted = ContentArea.CurrentRect.HasValue;
            Task.Run(
                () =>
                {
                    // The saved drawer state is reapplied on each entry.
                    ViewModel.UpdateDrawerState(ViewModel.GetSavedDrawerState());

                    if (!isLayouted)
                    {
                        // When not yet laid out, the first CurrentRect value triggers the
                        // post-layout restore instead.
                        _apparentDisposable.Disposable = ContentArea.CurrentRect
                                                                    .FirstAsync()
                                                                    .SubscribeWeakWithLogging(
                                                                        _ => OnLayoutedInEntered()
                                                                    );
                    }
                }).Forget();

            session.Profile("ApplyPaddingFromBottom", () => ApplyPaddingFromBottom());

            // When already laid out, the restore runs right away on the calling thread.
            if (isLayouted)
            {
                session.Profile("OnLayouted", () => OnLayoutedInEntered());
            }
        }

        private void OnLayoutedInEntered()
        {
            using var _ = ProfilerSession?.Profile("OnLayoutedInEntered", PlatformProfilerCategory.CustomViewLifecycle);

            // On entry, the saved target is applied without animation, so the calendar appears at
            // its old place rather than scrolling there.
            var scrollTarget = ViewModel.GetSavedScrollTarget();

            ScrollTo(scrollTarget, ScrollAnimationMode.Disabled);
            ViewModel.NotifySavedScrollTargetApplied();

            if (_sizeProvider != null && ScrollView != null)
            {
                // With the size provider and scroll view ready, the current date is recomputed
                // from the restored offset.
                UpdateCurrentDate(ScrollView.ScrollX, ScrollView.ScrollY);
            }

            // Result blocks until the bottom sheet callback from OnViewCreatedCore exists, then
            // refreshes the drawer items.
            _bottomSheetCallback.Result.UpdateDrawer();
        }

        protected override void OnLeavingImpl()
        {
            // Cancels a first-layout wait that has not fired yet.
            _apparentDisposable.Disposable = null;

            DeselectStamp();

            // The scroll position is saved only once the view model is prepared and the decorator
            // exists. The drawer state is saved in every case.
            if (ScrollView != null && ViewModel.Prepared.Value && _adornerDecorator != null)
            {
                ViewModel.SaveScrollPosition(
                    ScrollView.GetNormalizedScrollPosition(ScrollView.ScrollY));
            }

            ViewModel.SaveDrawerState();
        }

        protected override void SetupView(VerticalCalendarViewModel viewModel, View view)
        {
            using var session = ProfilerSession?.CreateChildSession("SetupView", PlatformProfilerCategory.CustomViewLifecycle);

            // A detached fragment skips the whole setup, leaving the size provider and decorator
            // null.
            if (!this.IsAttached("Fragment がアタッチされていない状態で SetupView が呼ばれました。")) return;

            // Read once here; both the cache prefill and the post-layout restore use this same
            // target.
            var scrollTarget = viewModel.GetSavedScrollTarget();

            ICalendarAdornerLayerSurfaceContainer CreateAdornerContainer()
            {
                // RenderNode is an API 29 feature that needs hardware acceleration; when it cannot
                // be used, the View-based branch below builds the same setup.
                if (UseRenderNode && (int)Build.VERSION.SdkInt >= 29 && View.IsHardwareAccelerated)
                {
                    var container = new RenderNodeBasedCalendarAdornerDecoratorView(RequireContext());
                    container.LayoutParameters = ScrollView.GenerateLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

                    // The size provider is built from the new container, and its cell height sets
                    // the view model's maximum band steps.
                    _sizeProvider = new VerticalCalendarSizeProvider(container);
                    ViewModel.UpdateMaxBandSteps(_bandParameters.Result.GetMaxBandSteps(_sizeProvider.CellHeight));

                    // The container is forced to the full content height. For example, a 120 px
                    // cell and 520 weeks give 62,400 px of scrollable content.
                    var innerContentHeight = _sizeProvider.CellHeight * ViewModel.WeekCount;
                    container.SetForceHeight(innerContentHeight);
                    ScrollView.AddView(container);

                    return container;
                }
                else
                {
                    // The same sizing and insertion as the RenderNode branch, with a plain View
                    // surface.
                    var container = new ViewBasedCalendarAdornerDecoratorSurface(RequireContext());
                    container.LayoutParameters = ScrollView.GenerateLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

                    _sizeProvider = new VerticalCalendarSizeProvider(container);
                    ViewModel.UpdateMaxBandSteps(_bandParameters.Result.GetMaxBandSteps(_sizeProvider.CellHeight));

                    var innerContentHeight = _sizeProvider.CellHeight * ViewModel.WeekCount;
                    container.SetForceHeight(innerContentHeight);
                    ScrollView.AddView(container);

                    return container;
                }
            }

            ICalendarAdornerLayerSurfaceContainer container;
            using (session?.Profile("CreateAdornerContainer", PlatformProfilerCategory.CustomViewLifecycle))
            {
                container = CreateAdornerContainer();
            }

            // 初期スクロール位置復元中に非同期でキャッシュを作らせておく
            Task containerCreationTask = null;
            // Only a date target can be turned into a viewport start before layout. A numeric
            // position waits for the real viewport after layout.
            if (scrollTarget.ScrollPosition is null)
            {
                containerCreationTask = Task.Run(
                    () =>
                    {
                        // The size provider may still be null if container creation did not run;
                        // then no prefill happens.
                        if (_sizeProvider == null) return;

                        var scrollDate = scrollTarget.ScrollDate;
                        ViewModel.AdornerCache.ChangeDate(_sizeProvider.GetViewportStartDate(scrollDate));
                    });
            }

            using (session?.Profile("CreateAdornerDecorator", PlatformProfilerCategory.CustomViewLifecycle))
            {
                // Blocks on the wrapper and the band parameters from OnViewCreatedCore. The
                // decorator is disposed with SetupViewCleanable.
                _adornerDecorator = VerticalCalendarAdornerDecorator
                                   .Create(
                                        ViewModel,
                                        _scrollViewWrapper.Result,
                                        container,
                                        _sizeProvider,
                                        _bandParameters.Result
                                    )
                                   .AddTo(SetupViewCleanable);
            }

            Task createLayersTask;
            using (session?.Profile("BeginCreateAdornerLayers", PlatformProfilerCategory.CustomViewLifecycle))
            {
                // ビューの初期化が完了するのを待っているとセットアップに時間がかかるので
                // ここでレイヤーを作っておく
                async Task CreateAdornerLayersAsync()
                {
                    // Each await can outlast the fragment, so attachment is checked again before
                    // and after the layers are built.
                    if (!this.IsAttached("Fragment の SetupView [createLayersTask] 実行中にデタッチが検知されました。")) return;

                    await _adornerDecorator.CreateLayersAsync().ConfigureAwait(false);

                    if (!this.IsAttached("Fragment の SetupView [CreateLayersAsync] 実行中にデタッチが検知されました。")) return;

                    // Only the first viewport change after the layers exist tells the view model
                    // the calendar can be shown.
                    _adornerDecorator.ViewPortChanged.FirstAsync().SubscribeWeakOnOriginalThread(_ => ViewModel.NotifyCanShow()).AddTo(SetupViewCleanable);
                }

                createLayersTask = CreateAdornerLayersAsync();
            }

            // The activity is captured here, on the calling thread, and only used inside the
            // background task.
            var activity = RequireMainTabActivity();

            // バックグラウンドで初期化できるものは初期化しておく
            var preparationTask = Task.Run(
                () =>
                {
                    if (!this.IsAttached("Fragment の SetupView [preparationTask] 実行中にデタッチが検知されました。")) return;

                    // Subscriptions below are created on the thread pool; every one goes into
                    // SetupViewCleanable so it ends with the setup.
                    var balloon = View.FindById<StampBalloon>(Resource.Id.stampBalloon);

                    // The drawer gets the same view model as the calendar.
                    Drawer.SetViewModel(viewModel);

                    _adornerDecorator
                       .EventOccured.SubscribeWeakWithLogging(x => x.HandleAsync(this).Forget())
                       .AddTo(SetupViewCleanable);

                    viewModel
                       .SelectedStamp.Where(x => x is null)
                       .SubscribeWeakWithLogging(_ => balloon.Hide())
                       .AddTo(SetupViewCleanable);

                    balloon.LeftButtonClicked
                           .SubscribeWeakWithLogging(_ => EditStamp())
                           .AddTo(SetupViewCleanable);
                    balloon.RightButtonClicked
                           .SubscribeWeakWithLogging(_ => DeleteStamp())
                           .AddTo(SetupViewCleanable);

                    if (ScrollView != null)
                    {
                        Observable
                           .FromEventPattern<View.TouchEventArgs>(
                                h => ScrollView.Touch += h,
                                h => ScrollView.Touch -= h
                            )
                           .Select(x => x.EventArgs)
                           .WhereNotNull()
                           .SubscribeWeakWithLogging(
                                x =>
                                {
                                    // Any finger move over the calendar hides the drawer. Handled
                                    // stays false so the scroll view still scrolls on the same
                                    // touch.
                                    if (x.Event?.Action == MotionEventActions.Move)
                                    {
                                        ViewModel.UpdateDrawerVisibility(DrawerVisibility.Hidden);
                                    }

                                    x.Handled = false;
                                })
                           .AddTo(SetupViewCleanable);
                    }

                    // A click on the toolbar overlay hides the drawer sheet.
                    activity.ToolbarOverlayClicked
                            .SubscribeWeakWithLogging(_ => _bottomSheetCallback.Result.HideAsync().Forget())
                            .AddTo(SetupViewCleanable);
                    activity.PersistentBottomSheetState
                            .SkipLatestValueOnSubscribe()
                            .Where(x => x != BottomSheetState.Hidden)
                            .SubscribeWeakWithLogging(_ => _bottomSheetCallback.Result.HideAsync().Forget())
                            .AddTo(SetupViewCleanable);

                    ViewModel.Today.SkipLatestValueOnSubscribe()
                       .SubscribeWeakWithLogging(
                            x =>
                            {
                                // A day change before sizing is ignored; the post-layout step sets
                                // the position then.
                                if (_sizeProvider == null) return;

                                _presentingTodayScrollY = _sizeProvider.GetRect(x).Top;
                                DetermineShouldBackToTodayVisible();
                            })
                       .AddTo(SetupViewCleanable);

                    BackToToday?.ClickAdObservable
                               .SubscribeAsViewAction(
                                    this,
                                    __ =>
                                    {
                                        // The button reuses MoveTo, so it scrolls, or moves the
                                        // drawer, to today.
                                        var today = ViewModel.Today.Value;
                                        MoveTo(today);
                                    })
                               .AddTo(SetupViewCleanable);

                    _dragListener.Dragging
                                 .SubscribeWeakWithLogging(
                                      e =>
                                      {
                                          // Only drags whose local state is a DraggingStampView
                                          // are handled; other drags are ignored.
                                          if (e.LocalState is DraggingStampView dragTarget)
                                          {
                                              if (ScrollView == null) return;

                                              OnStampDragging(e, dragTarget, ScrollView);
                                          }
                                      })
                                 .AddTo(SetupViewCleanable);

                    viewModel.DrawerState
                             .CombineLatest(
                                  ContentArea.CurrentRect.Select(x => x.Height()).DistinctUntilChanged(),
                                  (posit, height) => (posit, height)
                              )
                             .SubscribeWeakWithLogging(
                                  x =>
                                  {
                                      // A selected date scrolls the calendar to it and opens the
                                      // sheet, expanded only for the Expanded state, with a peek
                                      // height derived from the content height. No date closes the
                                      // sheet.
                                      if (x.posit.SelectedDate is UserDate date)
                                      {
                                          ScrollTo(date);
                                          _bottomSheetCallback.Result.ShowAsync(
                                                  date,
                                                  x.posit.Visibility == DrawerVisibility.Expanded,
                                                  x.height
                                              )
                                              .Forget();
                                      }
                                      else
                                      {
                                          _bottomSheetCallback.Result.HideAsync().Forget();
                                      }
                                  })
                             .AddTo(SetupViewCleanable);
                });


            Task.Run(
                () =>
                {
                    if (!this.IsAttached("Fragment の SetupView [SubscribeCurrentRect] 実行中にデタッチが検知されました。")) return;

                    // The first CurrentRect value marks the first layout and starts the
                    // post-layout work.
                    ContentArea.CurrentRect
                               .FirstAsync()
                               .SubscribeWeakWithLogging(
                                    _ => OnLayoutedDuringSetupViewAsync().Forget()
                                )
                               .AddTo(SetupViewCleanable);
                }).Forget();

            using (session?.Profile("InitializeHeader", PlatformProfilerCategory.CustomViewLifecycle))
            {
                var firstWeek = viewModel.FirstWeek;

                void SetupWeekHeader(int index, TextView textView)
                {
                    // Header slot i takes the day of week of day i of the first week, so the
                    // header follows the calendar's own week start.
                    var dayOfWeek = firstWeek[index].DayOfWeek;
                    textView.Text = dayOfWeek.ToShortName();
                    // The color comes from the day of week, with SecondaryBlack as the default
                    // passed in.
                    textView.SetTextColor(dayOfWeek.GetAndroidColor(KnownColors.SecondaryBlack.ToAndroidColor()));
                }

                // The seven TextViews, taken in resource id order, map to indexes 0 through 6 of
                // the first week.
                SetupWeekHeader(0, View.FindById<TextView>(2131296580));
                SetupWeekHeader(1, View.FindById<TextView>(2131296581));
                SetupWeekHeader(2, View.FindById<TextView>(2131296582));
                SetupWeekHeader(3, View.FindById<TextView>(2131296583));
                SetupWeekHeader(4, View.FindById<TextView>(2131296584));
                SetupWeekHeader(5, View.FindById<TextView>(2131296585));
                SetupWeekHeader(6, View.FindById<TextView>(2131296586));
            }

            async Task OnLayoutedDuringSetupViewAsync()
            {
                if (!this.IsAttached("Fragment の SetupView [WaitForCurrentRect] 実行中にデタッチが検知されました。")) return;

                // NOTE: レイアウト後を前提に動作するので処理をまとめておく
                using var layoutedSession = Profiler.Instance.CreateSession("VerticalCalendar.Layouted");

                if (View == null) return;

                using (layoutedSession?.Profile("RestoreScroll", PlatformProfilerCategory.CustomViewLifecycle))
                {
                    // Scroll restoration needs the laid-out scroll view, so it happens here and
                    // not earlier in SetupView.
                    ScrollTo(scrollTarget, ScrollAnimationMode.Disabled);
                    ViewModel.NotifySavedScrollTargetApplied();
                }

                using (layoutedSession?.Profile("DetermineShouldBackToTodayVisible", PlatformProfilerCategory.CustomViewLifecycle))
                {
                    if (_sizeProvider != null)
                    {
                        // The row of today is measured once the size provider exists, so the
                        // button's visibility is right from the first frame.
                        _presentingTodayScrollY = _sizeProvider.GetRect(ViewModel.Today.Value).Top;
                        DetermineShouldBackToTodayVisible();
                    }
                }

                // The adorner chain below and the listener preparation run in parallel, and layout
                // completes only when both have finished.
                await Task.WhenAll(
                    Task.Run(
                        async () =>
                        {
                            if (!this.IsAttached("Fragment の SetupView [PrepareListenersAndAdorner] 実行中にデタッチが検知されました。")) return;

                            using (layoutedSession?.Profile("CreateCacheContainer", PlatformProfilerCategory.CustomViewLifecycle))
                            {
                                if (_sizeProvider != null)
                                {
                                    // If no prefill task was started, the cache is filled from the
                                    // start of the real viewport instead.
                                    var cacheTask = containerCreationTask
                                                    ?? Task.Run(
                                                        () => ViewModel.AdornerCache.ChangeDate(
                                                            _sizeProvider.GetTerm(_scrollViewWrapper.Result.Viewport.Value).Start));
                                    await cacheTask.ConfigureAwait(false);

                                    if (!this.IsAttached("Fragment の SetupView [CreateCacheContainer] 実行中にデタッチが検知されました。")) return;
                                }
                            }

                            using (layoutedSession?.Profile("WaitForCreateAdornerLayers", PlatformProfilerCategory.CustomViewLifecycle))
                            {
                                // The decorator is initialized only after its layers are ready.
                                await createLayersTask.ConfigureAwait(false);

                                if (!this.IsAttached("Fragment の SetupView [WaitForCreateAdornerLayers] 実行中にデタッチが検知されました。")) return;
                            }

                            using (layoutedSession?.Profile("InitializeAdorner", PlatformProfilerCategory.CustomViewLifecycle))
                            {
                                await _adornerDecorator.InitializeAsync().ConfigureAwait(false);
                            }
                        }),
                    layoutedSession.ProfileAsync("WaitForPreparationTask", () => preparationTask)
                ).ConfigureAwait(false);

                if (!this.IsAttached("Fragment の SetupView [WaitForPrepareListenersAndAdorner] 実行中にデタッチが検知されました。")) return;

                // Completing this releases any OnOutsiderTransition waiting on LayoutCompleted.
                _layoutCompletedSource.SetResult(Unit.Default);
            }
        }

        private void EditStamp()
        {
            InvokeViewAction(
                async () =>
                {
                    // The edit parameters are taken before the selection is cleared.
                    var parameters = ViewModel.GetSelectedStampEditParameters();
                    DeselectStamp();

                    // The parameters hold either a creation setup, opened as a creation screen, or
                    // edit parameters, opened in ScheduleEditActivity. When both are null, nothing
                    // opens.
                    if (parameters.CreateParameters != null)
                    {
                        await parameters.CreateParameters
                                        .ToCreationParameter()
                                        .ShowAsyncIfAttached(this, Context);
                    }
                    else if (parameters.EditParameters != null)
                    {
                        this.StartActivityForResultIfAttached<ScheduleEditActivity>(ScheduleEditActivity.Args.Create(parameters.EditParameters), 0);
                    }
                });
        }

        private void DeleteStamp()
        {
            InvokeViewAction(
                async () =>
                {
                    // The delete attempt may succeed outright, need a confirmation, or need a
                    // scope choice; the branches below pick the next dialog.
                    var deleteResult = await ViewModel.TryDeleteSelectedStampAsync();

                    // The view model call may resume off the UI thread, so the handler switches
                    // back before it touches the view.
                    await UIDispatcher.OnMainThread();
                    DeselectStamp();

                    deleteResult.DisplayMessageIfNeeded(this);

                    // On failure, the message above is the only feedback.
                    if (!deleteResult.IsSucceeded) return;

                    var data = deleteResult.Data;
                    // Confirmation takes precedence; the confirmation result handler opens the
                    // scope selection itself when RequireSelection is set.
                    if (data.RequireDeleteConfirmation)
                    {
                        var parameters = new StampDeleteConfirmationDialog.Parameters
                                         {
                                             StampIdKey = data.StampIdKey,
                                             OriginDate = data.OriginDate,
                                             RequireSelection = data.Options.RequireSelection,
                                             SelectableScopes = data.Options.SelectableScopes,
                                         };
                        await StampDeleteConfirmationDialog.Create(parameters).ShowAsync(this);
                    }
                    else if (data.Options.RequireSelection)
                    {
                        var parameters = new StampDeleteSelectionDialog.Parameters
                                         {
                                             StampIdKey = data.StampIdKey,
                                             OriginDate = data.OriginDate,
                                             Scopes = data.Options.SelectableScopes,
                                         };
                        await StampDeleteSelectionDialog.Create(parameters).ShowAsync(this);
                    }
                });
        }

        protected override void PrepareSaveInstanceState()
        {
            var scrollView = ScrollView;
            // With no content child there is nothing to measure, so nothing is saved.
            if (scrollView?.GetChildAt(0) is null) return;

            ViewModel.SaveScrollPosition(
                scrollView.GetNormalizedScrollPosition(scrollView.ScrollY));
        }

        private void ScrollTo(
            VerticalCalendarScrollTarget scrollTarget,
            ScrollAnimationMode animationMode = ScrollAnimationMode.EnabledIfNear
        )
        {
            // A saved numeric position is used only when it is finite; NaN, infinity or no value
            // falls back to the saved date.
            if (scrollTarget.ScrollPosition.HasValue
                && !float.IsNaN(scrollTarget.ScrollPosition.Value.Value)
                && !float.IsInfinity(scrollTarget.ScrollPosition.Value.Value))
            {
                ScrollTo(scrollTarget.ScrollPosition.Value, animationMode);
            }
            else
            {
                ScrollTo(scrollTarget.ScrollDate, animationMode);
            }
        }

        private void ScrollTo(
            UserDate date,
            ScrollAnimationMode animationMode = ScrollAnimationMode.EnabledIfNear
        )
        {
            if (_sizeProvider == null) return;

            // A date scrolls to the top edge of its day cell.
            var dayRect = _sizeProvider.GetRect(date);
            ScrollTo(dayRect.Top, animationMode);
        }

        private void ScrollTo(
            NormalizedScrollPosition position,
            ScrollAnimationMode animationMode = ScrollAnimationMode.EnabledIfNear
        )
        {
            if (ScrollView is null) return;

            // A normalized position is turned back into pixels for the current scroll view.
            ScrollTo(position.Denormalize(ScrollView), animationMode);
        }

        private void ScrollTo(
            int position,
            ScrollAnimationMode animationMode = ScrollAnimationMode.EnabledIfNear
        )
        {
            if (ScrollView is null) return;

            if (_sizeProvider == null) return;

            // Enabled always animates and Disabled never does. EnabledIfNear animates only within
            // CellHeight × 13.5. For example, with a 100 px cell, a jump of 1,200 px animates and
            // one of 1,400 px is instant.
            var shouldAnimate = animationMode == ScrollAnimationMode.Enabled;
            if (animationMode == ScrollAnimationMode.EnabledIfNear)
            {
                var currentScrollY = ScrollView.ScrollY;
                shouldAnimate = Math.Abs(position - currentScrollY) < _sizeProvider.CellHeight * 4.5 * 3;
            }

            if (shouldAnimate)
            {
                ScrollView.SmoothScrollTo(0, position);
            }
            else
            {
                ScrollView.ScrollTo(0, position);
                // An instant jump is followed by a zero-length smooth scroll.
                ScrollView.SmoothScrollBy(0, 0);
            }
        }

        private void DetermineShouldBackToTodayVisible()
        {
            if (ScrollView is null) return;
            if (BackToToday is null) return;

            var currentScrollY = ScrollView.ScrollY;
            // For example, if today's top is at 2,400 and ScrollY is 2,398, the difference of 2 is
            // under 3, so the button hides; at ScrollY 2,390 it shows.
            var diff = Math.Abs(_presentingTodayScrollY - currentScrollY);

            var isPresentingToday = diff < _presentingTodayTolerance;
            if (isPresentingToday)
            {
                BackToToday.Hide(true);
            }
            else
            {
                BackToToday.Show(true, false);
            }
        }

        /// <summary>
        /// Sets the selected date and the current date together and completes synchronously.
        /// </summary>
        public ValueTask SelectDateAsync(UserDate date)
        {
            ViewModel.UpdateSelectedDate(date);
            ViewModel.UpdateCurrentDate(date);

            return new ValueTask();
        }

        public void ShowItemCreation(UserDate date)
        {
            CalendarItemCreation
               .FromMonthlyCalendar(date)
               .ToCreationParameter()
               .ShowAsyncIfAttached(this, Context)
               .Forget();
        }

        public void SelectStamp(Stamp stamp, AdornerLocation stampLocation)
        {
            if (ScrollView is null) return;

            // The balloon is looked up again on each call rather than kept.
            var balloon = View.FindById<StampBalloon>(Resource.Id.stampBalloon);

            // Standalone stamps get no delete option on the balloon.
            var canDelete = !(stamp is StandaloneStamp);
            var scrollTop = ScrollView.ScrollY;

            // Adorner coordinates are in content space, so subtracting ScrollY gives the on-screen
            // point. For example, a stamp at Y 2,500 with ScrollY 2,200 places the balloon at 300.
            balloon.Show(
                canDelete,
                new Point(
                    stampLocation.X,
                    stampLocation.Y - scrollTop
                ),
                new Rect(
                    ScrollView.Left,
                    ScrollView.Top,
                    ScrollView.Right,
                    ScrollView.Bottom
                ),
                CurrentTheme.Current.Value.MainColor.ToAndroidColor()
            );

            ViewModel.UpdateSelectedStamp(new SelectedStamp(stamp, StampSelectionType.Select));
        }

        public void DeselectStamp()
        {
            ViewModel.UpdateSelectedStamp(null);
        }

        public ValueTask StartStampDraggingAsync(Stamp stamp, AdornerLocation tapLocation)
        {
            var droppingView = View.FindById<DraggingStampView>(Resource.Id.dropping);

            droppingView.Show(
                stamp,
                stamp.LoadImageAsync(StampUsage.Dragging, null),
                CancellationToken.None
            );

            // The Drag selection type lets the Started case of OnStampDragging keep this selection
            // instead of clearing it.
            ViewModel.UpdateSelectedStamp(new SelectedStamp(stamp, StampSelectionType.Drag));

            return new ValueTask();
        }

        /// <summary>
        /// Placing shows the dragging view with the caller's token and leaves the selection
        /// unchanged.
        /// </summary>
        void IStampPlaceableFragment.StartStampPlacing(GarvivikStamp stamp, CancellationToken token)
        {
            var droppingView = View.FindById<DraggingStampView>(Resource.Id.dropping);

            droppingView.Show(
                stamp,
                stamp.LoadImageAsync(StampUsage.Dragging, null),
                token
            );
        }

        private void OnStampDragging(DragEvent e, DraggingStampView dragTarget, View dropTarget)
        {
            (int x, int y)? CalculateDropStampPosition()
            {
                // Drag coordinates are relative to DragListenerView. Shifting by the drop target's
                // offset between the two global rectangles puts them in the target's space. For
                // example, listener top 200, target top 350 and event Y 500 give Y 350.
                var scrollView = DragListenerView;
                if (scrollView == null) return null;

                var scrollViewRect = new Rect();
                scrollView.GetGlobalVisibleRect(scrollViewRect);
                var viewRect = new Rect();
                dropTarget.GetGlobalVisibleRect(viewRect);

                var xOffset = viewRect.Left - scrollViewRect.Left;
                var yOffset = viewRect.Top - scrollViewRect.Top;

                return dragTarget.ConvertToDropPosition((int)e.GetX() - xOffset, (int)e.GetY() - yOffset);
            }

            bool IsInsideViewRect(int x, int y)
            {
                // Only the vertical range is checked; any X counts as inside.
                if (y < 0) return false;
                if (y > dropTarget.Height) return false;

                return true;
            }

            // Used for Started and Location: the border shows only while the converted point is
            // inside the target, and hides when no point can be computed.
            void Procedure()
            {
                var dropTargetPosition = CalculateDropStampPosition();
                if (dropTargetPosition is null)
                {
                    dragTarget.SetShowBorder(false);
                    return;
                }

                var (x, y) = dropTargetPosition.Value;
                dragTarget.SetShowBorder(IsInsideViewRect(x, y));
            }

            switch (e.Action)
            {
                case DragAction.Drop:
                {
                    if (ScrollView == null) return;
                    if (_sizeProvider == null) return;

                    var dropTargetPosition = CalculateDropStampPosition();
                    if (dropTargetPosition == null)
                    {
                        return;
                    }

                    var (rawX, rawY) = dropTargetPosition.Value;
                    // A drop outside the calendar clears the selection without creating or moving
                    // anything.
                    if (!IsInsideViewRect(rawX, rawY))
                    {
                        ViewModel.UpdateSelectedStamp(null);
                        return;
                    }

                    var clip = e.ClipData?.GetItemAt(0);
                    // Adding ScrollY turns the viewport point into a content position; that
                    // position then gives the day and the stamp offset within its cell.
                    var adornerLocation = new AdornerLocation(rawX, rawY + ScrollView.ScrollY);
                    var date = _sizeProvider.GetDate(adornerLocation);
                    var dayRect = _sizeProvider.GetRect(date);
                    var stampPosition = dayRect.GetStampPosition(adornerLocation);

                    // The dragged item comes from the first clip item's intent: a creation adds a
                    // new standalone stamp, a movement moves an existing one, and any other value
                    // throws.
                    var stampItem = clip?.Intent?.Get<DraggingStampView.IDraggingStamp>("DraggingStamp");
                    if (stampItem is DraggingStampView.DraggingStampCreation creation)
                    {
                        async Task Creation()
                        {
                            var stamp = await ViewModel.CreateAndAddStandaloneStampAsync(creation.StampId, date,
                                stampPosition);
                            // When no stamp comes back, nothing is selected.
                            if (stamp == null) return;

                            await UIDispatcher.OnMainThread();
                            // The new stamp is selected at the drop point, which shows its
                            // balloon.
                            SelectStamp(stamp, adornerLocation);
                        }

                        InvokeViewAction(Creation);
                    }
                    else if (stampItem is DraggingStampView.DraggingStampMovement movement)
                    {
                        async Task MoveOrCandidateScopes()
                        {
                            var moveResult =
                                await ViewModel.MoveStampOrSelectableScopesAsync(movement.StampIdKey, date, stampPosition);

                            await UIDispatcher.OnMainThread();
                            moveResult.DisplayMessageIfNeeded(this);

                            // A successful move that still needs a scope choice opens the move
                            // selection dialog; its result handler moves the stamp and clears the
                            // selection. Every other outcome clears the selection here.
                            if (moveResult.IsSucceeded && moveResult.Data.RequireSelection)
                            {
                                var parameters = new StampMoveSelectionDialog.Parameters
                                                 {
                                                     StampIdKey = movement.StampIdKey,
                                                     Date = date,
                                                     Position = stampPosition,
                                                     Scopes = moveResult.Data.SelectableScopes,
                                                 };
                                await StampMoveSelectionDialog.Create(parameters).ShowAsync(this);
                            }
                            else
                            {
                                ViewModel.UpdateSelectedStamp(null);
                            }
                        }

                        InvokeViewAction(MoveOrCandidateScopes);
                    }
                    else
                    {
                        throw new InvalidOperationException($"次の {nameof(DraggingStampView.IDraggingStamp)} からドロップされたスタンプを取得できません: {stampItem?.GetType().FullName}");
                    }

                    break;
                }
                case DragAction.Ended:
                {
                    // A drag that ended without a successful drop clears the selection.
                    if (!e.Result)
                    {
                        ViewModel.UpdateSelectedStamp(null);
                    }

                    break;
                }
                case DragAction.Exited:
                    // Leaving the target always hides the border.
                    dragTarget.SetShowBorder(false);
                    break;
                case DragAction.Started:
                    // A new drag starts by clearing any current selection, except the Drag
                    // selection StartStampDraggingAsync has just set for this drag, then
                    // immediately evaluates the border at the start position.
                    if (ViewModel.SelectedStamp.Value?.SelectionType != StampSelectionType.Drag)
                        ViewModel.UpdateSelectedStamp(null);
                    Procedure();
                    break;
                case DragAction.Location:
                    Procedure();
                    break;
            }
        }

        private void UpdateCurrentDate(int scrollX, int scrollY)
        {
            // A selected drawer date is always the current date, whatever the scroll offset.
            if (ViewModel.DrawerState.Value.SelectedDate is UserDate selectedDate)
            {
                ViewModel.UpdateCurrentDate(selectedDate);
            }
            else
            {
                if (_sizeProvider == null) return;

                // Without a selection, the date under the scroll offset plus 14 days is used. For
                // example, if the offset maps to the 1st, the current date becomes the 15th.
                var date = _sizeProvider.GetDate(new AdornerLocation(scrollX, scrollY));
                var nowDate = date.AddDays(14);

                ViewModel.UpdateCurrentDate(nowDate);
            }
        }

        [MessagePackObject]
        public class Args : FragmentArgs<VerticalCalendarFragment>
        {
            /// <summary>
            /// The MessagePack keys fix the serialized order of the arguments: 0 for the date and 1
            /// for the drawer flag.
            /// </summary>
            [Key(0)]
            public UserDate InitialDate { get; set; }

            [Key(1)]
            public bool ShowDrawer { get; set; }
        }

        private enum ScrollAnimationMode
        {
            /// <summary>
            /// The default for every ScrollTo overload; see the distance rule in the int overload.
            /// </summary>
            EnabledIfNear,
            Enabled,
            Disabled,
        }

        /// <summary>
        /// Connects the drawer's bottom sheet behavior to the fragment: sheet states are written
        /// back to the view model, and the fragment opens and closes the sheet through it.
        /// </summary>
        private class BottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
        {
            private readonly VerticalCalendarFragment _fragment;
            private readonly CalendarDrawer _drawer;
            private readonly CalendarDrawerBottomSheetBehavior _behavior;

            public BottomSheetCallback(
                VerticalCalendarFragment fragment,
                CalendarDrawer drawer,
                CalendarDrawerBottomSheetBehavior behavior
            )
            {
                _fragment = fragment;
                _drawer = drawer;
                _behavior = behavior;
            }

            public override void OnSlide(View bottomSheet, float slideOffset)
            {
                if (!_fragment.IsAttached("Fragment がアタッチされていません")) return;

                // The live slide offset is passed to the calendar filter for the same id used on
                // tab selection.
                _fragment.SetCalendarFilter(2131296576, slideOffset);
            }

            public override void OnStateChanged(View bottomSheet, int newState)
            {
                if (!_fragment.IsAttached("Fragment がアタッチされていません")) return;

                switch ((BottomSheetState)newState)
                {
                    // SkipCollapsed is turned on only while expanded, so a hide from the expanded
                    // state goes straight to hidden. Collapsing or hiding turns it back off.
                    case BottomSheetState.Expanded:
                    {
                        _behavior.SkipCollapsed = true;
                        _fragment.ViewModel.UpdateDrawerVisibility(DrawerVisibility.Expanded);
                        break;
                    }
                    case BottomSheetState.Collapsed:
                    {
                        _behavior.SkipCollapsed = false;
                        _fragment.ViewModel.UpdateDrawerVisibility(DrawerVisibility.Shown);
                        break;
                    }
                    case BottomSheetState.Hidden:
                    {
                        _behavior.SkipCollapsed = false;
                        _fragment.ViewModel.UpdateDrawerVisibility(DrawerVisibility.Hidden);
                        break;
                    }
                }

                if (_fragment.ScrollView == null) return;

                // After any state change the current date is recomputed, since a selected date
                // overrides the scroll-based one.
                _fragment.UpdateCurrentDate(_fragment.ScrollView.ScrollX, _fragment.ScrollView.ScrollY);
            }

            public async Task ShowAsync(UserDate date, bool isExpanded, int contentAreaHeight)
            {
                if (!_fragment.IsAttached("Fragment がアタッチされていません")) return;

                // Opening the drawer sheet hides the activity's persistent sheet without waiting
                // for it.
                _fragment.RequireMainTabActivity().HidePersistentBottomSheetAsync().Forget();

                // Peek height = content height − 2 × subtitle height + bottom padding. For
                // example, 1,800 − 2 × 100 + 20 = 1,620 px.
                _behavior.PeekHeight = contentAreaHeight - _fragment.Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.subtitle_height) * 2 + _fragment.Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.conditional_padding_title_bottom);

                await UIDispatcher.DispatchTaskAsync(() =>
                {
                    // Attachment is checked again inside the dispatched work, since the fragment
                    // may detach before it runs.
                    if (!_fragment.IsAttached("Fragment がアタッチされていません")) return;

                    _drawer.Update(date);
                    // The drawer content is updated before the state changes, and the state
                    // becomes Expanded or Collapsed as asked.
                    _behavior.State = isExpanded ? BottomSheetState.Expanded : BottomSheetState.Collapsed;
                });
            }

            public Task HideAsync()
            {
                // The state is set only when it is not already Hidden. The drawer is cleaned
                // either way, and the returned task is already complete.
                if (_behavior.State != BottomSheetState.Hidden)
                {
                    _behavior.State = BottomSheetState.Hidden;
                }

                _drawer.Clean();
                return Task.CompletedTask;
            }

            public void UpdateDrawer()
            {
                _drawer.RequestUpdateItems();
            }
        }
    }
}
