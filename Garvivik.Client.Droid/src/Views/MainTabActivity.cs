/*
 * Hosts the main tabbed screen: a bottom tab bar whose buttons map to content kinds through their
 * string Tag, a centre "new" button, a toolbar with an optional overlay and tab layout, an ad
 * frame and a persistent bottom sheet. The constructor starts background work that OnViewCreated
 * later blocks on. That work handles insets, sets up ads, reacts to plan expiry and preloads the
 * footer drawable that decides between the plain and the rich tab bar. OnCreateCore prefetches the
 * navigation fragment for the initial kind, and SetContentByKindAsync may use it the first time it
 * creates a fragment. Tab changes flow through ViewModel.SelectedContentKind, which is set by
 * button clicks, new intents and outsider transitions; its subscription updates button states and
 * swaps navigation fragments. The nested bottom-sheet callback owns the single fragment in the
 * persistent sheet, forwards its results and publishes its state for the activity to expose.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AndroidX.Annotations;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Notifications;
using Garvivik.Client.Reactive;
using MessagePack;
using AdvertisementService = Garvivik.Client.Droid.Advertisement.AdvertisementService;
using Exception = System.Exception;
using Type = System.Type;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Droid.Serialization;
using JetBrains.Annotations;
using AndroidX.Core.Graphics;
using Math = System.Math;
using Garvivik.Client.Droid.Infrastructures;
using BottomSheetState = Garvivik.Client.Droid.Views.Helpers.BottomSheetState;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Single-top launch mode means an intent aimed at an instance already on top is delivered to
    /// OnNewIntent instead of creating another activity.
    /// </summary>
    [UsedImplicitly]
    [Activity(Label = "@string/app_name",
        LaunchMode = LaunchMode.SingleTop,
        WindowSoftInputMode = SoftInput.AdjustPan,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainTabActivity :
        ViewModelActivityBase<MainTabActivity.Args, MainTabViewModel>,
        IMainTabActivity, IViewCaller, IAdvertisementActivity
    {
        /// <summary>
        /// Launch arguments are stored as plain Intent extras: an int for the kind and serialized
        /// bytes for the content args. The caller's Intent and args type name travel with them so
        /// the caller's args can be rebuilt on the receiving side.
        /// </summary>
        public class Args : ActivityArgs<MainTabActivity>
        {
            /// <summary>
            /// These extra keys are shared by ToIntent and FromMainTabIntent, so both methods must
            /// keep using the same strings.
            /// </summary>
            private const string _initialContentKindKey = "InitialContentKind";
            private const string _initialContentArgsKey = "InitialContentArgs";

            /// <summary>
            /// MessagePack member indices; the indices must stay unique and stable once serialized
            /// data exists.
            /// </summary>
            [Key(0)]
            public MainTabContentKind InitialContentKind { get; set; }

            /// <summary>
            /// Null here makes GetInitialContentArgs fall back to the defaults for
            /// InitialContentKind.
            /// </summary>
            [Key(1)]
            public IInitialContentFragmentArgs? InitialContentArgs { get; set; }

            /// <summary>
            /// Rebuilds Args from the extras that ToIntent writes. An intent without the kind extra
            /// yields the enum value 0, and one without the args bytes yields null
            /// InitialContentArgs.
            /// </summary>
            public static Args FromMainTabIntent(Intent intent)
            {
                var kind = (MainTabContentKind)intent.GetIntExtra(_initialContentKindKey, 0);
                var args = new Args
                           {
                               InitialContentKind = kind,
                               InitialContentArgs = intent.GetByteArrayExtra(_initialContentArgsKey) is {} bytes
                                                  ? BundleSerializer.Deserialize<IInitialContentFragmentArgs>(bytes)
                                                  : null
                           };
                // The caller is restored only when ToIntent found a caller activity with
                // arguments. If the stored type name does not resolve, this chain throws instead
                // of leaving CallerArgs unset.
                if (intent.HasExtra(KeyOfCallerIntent)) {
                    var callerArgsType = Type.GetType(intent.GetStringExtra(KeyOfCallerArgsType)!)!;
                    var callerIntent = (Intent)intent.GetParcelableExtra(KeyOfCallerIntent)!;
                    // The generic FromIntent<T> is invoked through reflection because the caller's
                    // args type is only known at run time, from the stored type name.
                    args.CallerArgs = (ActivityArgs)typeof(ActivityArgs)
                                      .GetMethod(nameof(FromIntent))!
                                      .MakeGenericMethod(callerArgsType)
                                      .Invoke(null, new object?[] { callerIntent })!;
                }
                return args;
            }

            /// <summary>
            /// Writes the kind, the optional content args and, when the launching context is an
            /// activity with arguments, that activity's args type name and its own Intent.
            /// FromMainTabIntent reads all of these back.
            /// </summary>
            public override Intent ToIntent(Context context)
            {
                var intent = new Intent(context, typeof(MainTabActivity));
                intent.PutExtra(_initialContentKindKey, (int)InitialContentKind);
                if (InitialContentArgs is {} initialContentArgs)
                    BundleSerializer.Put(intent, _initialContentArgsKey, initialContentArgs);

                var caller = context.GetGarvivikActivity();
                if (caller?.TypelessArguments is {} callerArgs) {
                    intent.PutExtra(KeyOfCallerArgsType, callerArgs.GetType().FullName!);
                    // Intent implements Parcelable, so the caller's whole Intent is stored as a
                    // parcelable extra. The cast to Activity assumes the caller activity is an
                    // Activity subclass.
                    intent.PutExtra(KeyOfCallerIntent, (IParcelable)((Activity)caller).Intent!);
                }

                return intent;
            }

            /// <summary>
            /// With no explicit args, the defaults for the kind are used. For example, an intent
            /// carrying only the kind Calendar gets Calendar's default content args.
            /// </summary>
            public IInitialContentFragmentArgs GetInitialContentArgs()
                => InitialContentArgs ?? IInitialContentFragmentArgs.GetDefaultArgsFrom(InitialContentKind);
        }

        /// <summary>
        /// Emits once per click on the toolbar overlay view, which is wired in SetupView and shown
        /// or hidden by SetToolbarOverlay.
        /// </summary>
        private readonly Subject<Unit> _toolbarOverlayClicked = new Subject<Unit>();
        public IObservable<Unit> ToolbarOverlayClicked => _toolbarOverlayClicked;
        /// <summary>
        /// The footer-drawable loader started in the constructor waits for this flag before it
        /// receives this activity as a Context. OnCreateCore sets it as its first step.
        /// </summary>
        private readonly ReactiveProperty<bool> _onCreateStarted = new ReactiveProperty<bool>(false);

        /// <summary>
        /// Starts Hidden and then mirrors the bottom-sheet callback's CurrentState once
        /// OnViewCreated has wired the behavior.
        /// </summary>
        private readonly ReactiveProperty<BottomSheetState> _persistentBottomSheetState
            = new ReactiveProperty<BottomSheetState>(BottomSheetState.Hidden);
        public IReadOnlyReactiveProperty<BottomSheetState> PersistentBottomSheetState => _persistentBottomSheetState;

        /// <summary>
        /// Replaced in OnContentResume with the settings of the content fragment that resumed, and
        /// returned through StatusBarSettings.
        /// </summary>
        private IStatusBarSettings _statusBarSettings = KnownStatusBarSettings.Default;

        /// <summary>
        /// Parsed on first access rather than in the constructor, because the activity's Intent has
        /// not been set yet when the constructor runs.
        /// </summary>
        [NotNull]
        private readonly Lazy<Args> _arguments;

        protected override Args Arguments => _arguments.Value;

        /// <summary>
        /// Resolves to the rich footer drawable, or to null, which selects the plain tab bar in
        /// OnViewCreated.
        /// </summary>
        private readonly Task<BitmapDrawable?> _initializationTask;

        private LinearLayout? _tabBar;
        private LinearLayout? _tabBarRich;
        private View? _tabBarShadow;
        private View? _content;
        private ImageButton? _newButton;
        private ImageButton? _newButtonRich;
        private ViewGroup? _bottomSheetView;
        private View? _toolbarOverlay;
        private AdvertisementFrameLayout? _adFrame;
        private View? _dragListener;
        private MainTabBottomSheetCallback? _bottomSheetCallback;
        /// <summary>
        /// Set only on the first OnCreateCore call, then consumed and cleared by the first fragment
        /// creation in SetContentByKindAsync.
        /// </summary>
        private Task<MainTabNavigationFragment>? _prefetchTask;
        /// <summary>
        /// Pairs every Button in both tab bars with its kind. SetupView blocks on this task before
        /// it wires clicks.
        /// </summary>
        private Task<IReadOnlyList<(Button Button, MainTabContentKind Kind)>>? _buttonEnumerationTask;
        /// <summary>
        /// Turns true once the behavior and the callback are wired. ShowPersistentBottomSheetAsync
        /// waits for it.
        /// </summary>
        private readonly ReactiveProperty<bool> _bottomSheetBehaviorInitialized = new ReactiveProperty<bool>(false);

        protected override bool RequireApplicationStarted => true;
        protected override bool RequireReloadOnResumed => false;
        protected override int LayoutResource => Resource.Layout.activity_main_tab;
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;
        protected override int SnackbarParentViewId => Resource.Id.content;

        public override GarvivikActivityBase.IStatusBarSettings StatusBarSettings => _statusBarSettings;

        /// <summary>
        /// Looked up on every access. The layout must contain this view, or the null-forgiving
        /// lookup yields null.
        /// </summary>
        private TabLayout ToolbarTabLayout => FindViewById<TabLayout>(Resource.Id.toolbar_tab)!;

        /// <summary>
        /// SetContentByKindAsync makes the shown tab's fragment the primary navigation fragment, so
        /// this returns the fragment of the visible tab, or null before the first swap.
        /// </summary>
        private MainTabNavigationFragment? CurrentNavigationFragment => SupportFragmentManager.PrimaryNavigationFragment as MainTabNavigationFragment;

        public IMainTabContentFragment? CurrentContent => CurrentNavigationFragment?.CurrentContent;

        /// <summary>
        /// Everything in the Task.Run body runs on a thread-pool thread while the activity is still
        /// being constructed. OnViewCreated later blocks on its result.
        /// </summary>
        public MainTabActivity()
        {
            _arguments = new Lazy<Args>(() => Args.FromMainTabIntent(Intent!));

            _initializationTask = Task.Run(() => {
                // footerのサイズやmarginはステータスバー分が考慮されていない状態で事前描画しているので、下のように補正する
                // 1. Header相当の表示の場合
                //  - footerの背景画像自体のマージンはステータスバー分を考慮して設定する
                //  - footerの背景画像を画面下に持ってくる
                // 2. Bottom相当の表示の場合
                //  - footerに自動でステータスバー分のマージンが付与されるのは問題ないので、何もしない
                OnApplyWindowInsets.Subscribe(insets => {
                    // Runs on every insets dispatch. It relies on the layout containing
                    // main_tab_footer and on the footer already having a measured height.
                    var footer = FindViewById(Resource.Id.main_tab_footer)!;
                    // A zero bottom inset is treated as having no bottom system bar. In that case
                    // the footer stays visible with no negative margin.
                    var isFullScreenMode = insets.SystemWindowInsetBottom <= 0;
                    footer.Visibility = isFullScreenMode ? ViewStates.Visible : ViewStates.Invisible;
                    var marginLayoutParams = (ViewGroup.MarginLayoutParams)footer.LayoutParameters!;
                    marginLayoutParams.BottomMargin = isFullScreenMode ? 0 : -footer.Height;
                    // The bottom inset passed on to the content is reduced by the footer height
                    // and clamped at zero. For example, inset 48 and footer 120 give 0, while
                    // inset 150 and footer 120 give 30.
                    insets = new WindowInsetsCompat.Builder(insets)
                            .SetSystemWindowInsets(Insets.Of(insets.SystemWindowInsetLeft,
                                insets.SystemWindowInsetTop,
                                insets.SystemWindowInsetRight,
                                Math.Max(0, insets.SystemWindowInsetBottom - footer.Height)))
                            .Build();
                    // Every navigation fragment receives the adjusted insets, including the hidden
                    // ones, so a tab already has correct insets when it is shown again.
                    foreach (var navigationFragment in SupportFragmentManager.Fragments.OfType<MainTabNavigationFragment>()) {
                        navigationFragment.CurrentContent?.DispatchApplyWindowInsets(insets);
                    }
                });

                AdvertisementService.Setup(this);

                // plan_managed_expiration_date(Play Store側newly_expired_date)を超えた時に有料プランの設定を更新し、期限切れページを表示する
                GarvivikApplication.Current.UserContext.PlanStatus.ShouldRaiseExpirationProcess
                    .Where(x => x && IsRunning.Value)
                    .SubscribeWeakWithLogging(_ => {
                        // Expiry signals arrive only while IsRunning is true. A signal while the
                        // activity is not running is dropped by the filter, not deferred.
                        new PlanExpiredActivity.Args().Start(this);
                    })
                    .AddTo(LifetimeCleanable);

                // 各tabの素材も読み込ませておく
                var theme = (IPlatformGarvivikTheme)GarvivikTheme.Current.Value;
                // The drawable loader receives the Context through this callback, which waits
                // until OnCreateCore has started before handing out the activity.
                return ThemeHelper.GetFooterDrawableWithLazyContextAsync(theme, async () => {
                    await _onCreateStarted.FirstAsync(x => x);
                    return (Context)this;
                });
            });
        }

        /// <summary>
        /// The lifecycle argument is not used; the view model is given this activity.
        /// </summary>
        protected override MainTabViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new MainTabViewModel(this);

        /// <summary>
        /// Initialization runs on the thread pool and is not awaited. Null args fall back to
        /// Calendar as the initial kind.
        /// </summary>
        protected override void InitializeViewModel(MainTabViewModel viewModel, Args args)
            => Task.Run(() => viewModel.InitializeAsync(args?.InitialContentKind ?? MainTabContentKind.Calendar)).Forget();

        protected override bool WaitForCalendarInitialize => !PlatformGarvivikApplication.Current.FromNormalRun;
            
        /// <summary>
        /// The flag is set before anything else so the constructor's footer loader can proceed
        /// during creation. Prefetching happens only on the first call.
        /// </summary>
        protected override void OnCreateCore(ActivityOnCreateArgs args)
        {
            _onCreateStarted.Value = true;
            if (args.IsFirstCall) {
                // onCreate内で初期化があるので先に別スレッドで事前処理をしておく
                _prefetchTask = Task.Run(() => {
                    // Builds the initial navigation fragment and starts its content prefetch off
                    // the UI thread, so SetContentByKindAsync can await it instead of building it
                    // later.
                    var contentArgs = Arguments.GetInitialContentArgs();
                    var navigationFragment = MainTabNavigationFragment.CreateInstance(contentArgs);
                    navigationFragment.BeginPrefetch(contentArgs);
                    return navigationFragment;
                });
            }
            base.OnCreateCore(args);
        }

        /// <summary>
        /// Returns -1 when the toolbar tab layout has no selected tab, as TabLayout does for its
        /// selected position.
        /// </summary>
        public int ToolbarTabSelectedPosition => ToolbarTabLayout.SelectedTabPosition;

        protected override void OnViewCreated()
        {
            using var childProfiler = ProfilerSession?.CreateChildSession("OnViewCreated", PlatformProfilerCategory.CustomViewLifecycle);

            // Until application launch completes, a full-window view with the home background
            // covers the decor view. It is removed on the UI thread when the launch handler fires.
            if (!GarvivikApplication.Current.Initialization.IsLaunched) {
                if (Window?.DecorView is ViewGroup decorView) {
                    var welcomeView = new View((Context)this) { Background = GetDrawable(Resource.Drawable.bg_home) };
                    decorView.AddView(welcomeView);
                    GarvivikApplication.Current.Initialization.RegisterHandlerOnLaunched(() =>
                        UIDispatcher.DispatchAndForget(() => decorView.RemoveView(welcomeView), false)
                    );
                }
            }

            _tabBar = FindViewById<LinearLayout>(Resource.Id.tab_bar);
            _tabBarRich = FindViewById<LinearLayout>(Resource.Id.tab_bar_rich);
            // The kinds are read from the button Tags on a background task. A button whose Tag is
            // not a kind name throws FormatException, which surfaces when SetupView reads the
            // result.
            _buttonEnumerationTask = Task.Run(() => ReadOnlyLstExtensions.AsReadOnly((from button in _tabBar.EnumerateChildren()
                                                     .Concat(_tabBarRich.EnumerateChildren())
                                                     .OfType<Button>()
                                                     select (button, kind: GetKindFromTabButton(button))).ToArray()));

            using (childProfiler?.Profile("SetSupportActionBar", ProfilerCategory.Logics)) {
                // ActionBarをToolbarに変更
                var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
                SetSupportActionBar(toolbar);
            }

            using (childProfiler?.Profile("GetViews", ProfilerCategory.Logics)) {
                _newButton = FindViewById<ImageButton>(Resource.Id.button_new)!;
                _newButton.LongClickable = true;
                _newButtonRich = FindViewById<ImageButton>(Resource.Id.button_new_rich)!;
                _newButtonRich.LongClickable = true;

                _bottomSheetView = FindViewById<ViewGroup>(Resource.Id.persistent_bottom_sheet)!;
                _toolbarOverlay = FindViewById<View>(Resource.Id.toolbar_overlay);
                _adFrame = FindViewById<AdvertisementFrameLayout>(Resource.Id.advertisement_frame)!;
                _dragListener = FindViewById<View>(Resource.Id.draglistener);
                _tabBarShadow = FindViewById<View>(Resource.Id.Tab_Bar_Shadow);
                _content = FindViewById<View>(Resource.Id.content);
            }

            // The drag listener must not sit under the ad frame, so any change in the frame's
            // visibility or layout recomputes the listener's bottom margin.
            using (childProfiler?.Profile("AdjustDragListenerBottomMargin", ProfilerCategory.Logics)) {
                // adFrameの表示状態や高さに変化があったらdragListenerの下マージンをそれらに合わせて調整する
                Observable
                    .Merge(_adFrame.VisibilityChanged.Select(_ => Unit.Default),
                           _adFrame.LayoutChangeObservable.Select(_ => Unit.Default))
                    .SubscribeWeakWithLogging(_ => AdjustDragListenerBottomMargin())
                    .AddTo(LifetimeCleanable);
            }

            // This looks up the same view that _adFrame holds and registers it with the view
            // lifecycle owner.
            ViewLifecycleOwner.Register(FindViewById<AdvertisementFrameLayout>(Resource.Id.advertisement_frame)!);

            // 事前描画ができてたらそれを、ダメだったら中断して表示する
            BitmapDrawable? footerBitmap;
            // Blocks the UI thread until the constructor's task finishes. An exception from that
            // task is rethrown here.
            using (childProfiler?.Profile("WaitForInitialTask", ProfilerCategory.Logics)) {
                footerBitmap = _initializationTask.GetAwaiter().GetResult();
            }

            using (childProfiler?.Profile("ApplyTabLayout", ProfilerCategory.Logics)) {
                // This is the first choice between the rich and the plain bar. SetTabBarAppearance
                // repeats the choice whenever the theme changes.
                if (footerBitmap is {} footer) {
                    _tabBarShadow.Visibility = _tabBar.Visibility = ViewStates.Gone;
                    _tabBarRich.Visibility = ViewStates.Visible;
                    _tabBarRich.Background = footer;
                }
                else {
                    _tabBarRich.Visibility = ViewStates.Gone;
                    _tabBarShadow.Visibility = _tabBar.Visibility = ViewStates.Visible;
                }
            }

            // The behavior is set up asynchronously and not awaited. Until it finishes,
            // ShowPersistentBottomSheetAsync waits and HidePersistentBottomSheetAsync returns
            // false because the callback is still null.
            childProfiler.ProfileRunAsync("BottomSheetBehavior", () => {
                var behavior = MainTabBottomSheetBehavior.From(_bottomSheetView);
                // The sheet starts hidden, so nothing shows until a fragment is added through
                // ShowAsync or is restored by the callback's constructor.
                behavior.State = BottomSheetBehavior.StateHidden;
                behavior.AddBottomSheetCallback(_bottomSheetCallback = new MainTabBottomSheetCallback(SupportFragmentManager, behavior));

                void UpdatePersistentBottomSheetState(BottomSheetState x) => _persistentBottomSheetState.Value = x;
                // Results go to whichever content is current when a result is emitted, not to the
                // content that was current when the sheet opened.
                void NotifyResultToCurrentContent(IMainTabBottomSheetResult x) => CurrentContent?.OnBottomSheetResult(x);

                _bottomSheetCallback.CurrentState.SubscribeWeakWithLogging(UpdatePersistentBottomSheetState)
                    .AddTo(LifetimeCleanable);
                _bottomSheetCallback.OnResult.SubscribeWeakWithLogging(NotifyResultToCurrentContent)
                    .AddTo(LifetimeCleanable);

                // The flag is set last so that a waiter in ShowPersistentBottomSheetAsync always
                // finds _bottomSheetCallback assigned and subscribed.
                _bottomSheetBehaviorInitialized.Value = true;
            }, ProfilerCategory.Logics).Forget();
        }

        /// <summary>
        /// Applies the view model's initial tab selection, then wires clicks and subscriptions on a
        /// background task. Every subscription is tied to SetupViewCleanable.
        /// </summary>
        protected override void SetupView(MainTabViewModel viewModel)
        {
            using var childProfiler = ProfilerSession?.CreateChildSession("SetupView", PlatformProfilerCategory.CustomViewLifecycle);

            IReadOnlyList<(Button Button, MainTabContentKind Kind)> buttonsWithKind;
            using (childProfiler?.Profile("SetupView.WaitButtonEnumeration", ProfilerCategory.Logics)) {
                // Blocks until OnViewCreated's button enumeration finishes, and rethrows a
                // FormatException raised for a bad button Tag.
                buttonsWithKind = _buttonEnumerationTask!.GetAwaiter().GetResult();
            }

            using (childProfiler?.Profile("SetupView.SetContent", ProfilerCategory.Logics)) {
                var selectedKind = viewModel.SelectedContentKind.Value;
                foreach (var (button, kind) in buttonsWithKind) {
                    button.Selected = kind == selectedKind;
                }

                // Swapping the content runs on the thread pool; SetContentByKindAsync switches to
                // the main thread itself before it touches fragment transactions.
                Task.Run(() => SetContentByKindAsync(selectedKind)).Forget();
            }

            Task.Run(() => {
                foreach (var (button, kind) in buttonsWithKind) {
                    // A click on the tab already selected is routed to ReselectTab. A click on any
                    // other tab only sets the kind, and the subscription below performs the swap.
                    button.ClickAsViewAction(this, () => {
                        if (ViewModel.SelectedContentKind.Value == kind)
                            // reselected
                            ReselectTab(kind);
                        else
                            ViewModel.SelectedContentKind.Value = kind;
                    }, ExecutingViewState.KeepCurrent)
                    .AddTo(SetupViewCleanable);
                }

                // Both centre buttons run the same action, and only the one in the visible bar can
                // be tapped.
                _newButton!.ClickAsViewAction(this, InvokeMainAction, ExecutingViewState.KeepCurrent)
                    .AddTo(SetupViewCleanable);

                _newButtonRich!.ClickAsViewAction(this, InvokeMainAction, ExecutingViewState.KeepCurrent)
                    .AddTo(SetupViewCleanable);

                _toolbarOverlay!.ClickAsViewAction(this,
                        () => _toolbarOverlayClicked.OnNext(Unit.Default), ExecutingViewState.KeepCurrent)
                    .AddTo(SetupViewCleanable);

                // 選択タブの変化検知
                ViewModel.SelectedContentKind.SkipLatestValueOnSubscribe()
                    .SubscribeWeakWithLogging(selectedKind => {
                        foreach (var (button, kind) in buttonsWithKind) {
                            button.Selected = kind == selectedKind;
                        }

                        // Each change starts a swap. SetContentByKindAsync returns early when the
                        // requested kind is already the primary fragment.
                        _ = Task.Run(() => SetContentByKindAsync(selectedKind));
                    })
                    .AddTo(SetupViewCleanable);
                
                // The theme and the new-icon flag are combined so that a change to either one
                // reapplies the tab bar appearance on the UI thread. The flag itself is read
                // inside SetTabBarAppearance.
                GarvivikTheme.Current.CombineLatest(ViewModel.HasMiscellaneousNewIcon, (theme, _) => (IPlatformGarvivikTheme)theme)
                    .SubscribeWeakWithLogging(x => UIDispatcher.DispatchAndForget(() => SetTabBarAppearance(x), false))
                    .AddTo(SetupViewCleanable);
            }).Forget();
        }

        /// <summary>
        /// Only intents with the move-to-current-main-tab action and readable transition options
        /// are handled. They select the requested kind and pass the options to the current content.
        /// </summary>
        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);

            if (intent?.Action == OutsiderTransitToMainTab.TransitionOptions.ActionMoveCurrentMainTab &&
                OutsiderTransitToMainTab.TransitionOptions.GetTransitionOptions(intent) is {} transitionOptions) {
                ViewModel.SelectedContentKind.Value = transitionOptions.ContentKind;
                CurrentContent?.OnOutsiderTransition(transitionOptions);
            }
        }

        /// <summary>
        /// The base result is returned unchanged. A transition whose options target the main tab
        /// additionally selects that tab and notifies the current content.
        /// </summary>
        protected override bool TransitToOutsider(OutsiderTransitionArgs args)
        {
            var result = base.TransitToOutsider(args);
            if (args.TransitionOptions is OutsiderTransitToMainTab.TransitionOptions transitionOptions) {
                ViewModel.SelectedContentKind.Value = transitionOptions.ContentKind;
                CurrentContent?.OnOutsiderTransition(transitionOptions);
            }
            return result;
        }

        /// <summary>
        /// Anchoring to the footer places the notification above the tab bar. The current content
        /// may then replace or adjust the snackbar, and the base snackbar is returned when it
        /// returns null or no content exists.
        /// </summary>
        protected override Snackbar CreateSnackbarForNotification(View parentView, InAppNotificationPayload payload)
        {
            var snackbar = base.CreateSnackbarForNotification(parentView, payload);
            snackbar.SetAnchorView(FindViewById(Resource.Id.main_tab_footer)!);
            return CurrentNavigationFragment?.CurrentContent?.OnCreateSnackbarForNotification(snackbar, payload)
                   ?? snackbar;
        }

        /// <summary>
        /// The margin follows the ad frame: Gone gives 0, and otherwise the margin is the measured
        /// height, including when the frame is Invisible. For example, a visible frame measured at
        /// 150 px gives a margin of 150.
        /// </summary>
        private void AdjustDragListenerBottomMargin()
        {
            // A listener without layout params gets new match-parent margin params. Existing
            // params must already be margin params for the cast to succeed.
            var marginLayoutParams = (ViewGroup.MarginLayoutParams?)_dragListener!.LayoutParameters
                                     ?? new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                         ViewGroup.LayoutParams.MatchParent);
            marginLayoutParams.BottomMargin = _adFrame!.Visibility == ViewStates.Gone
                                                  ? 0
                                                  : _adFrame.MeasuredHeight;
            _dragListener.LayoutParameters = marginLayoutParams;
        }

        /// <summary>
        /// The choice of bar depends on whether the theme provides a footer drawable. The rich bar
        /// gets theme drawables per tab, and the plain bar gets a background colour and tints.
        /// </summary>
        private void SetTabBarAppearance(IPlatformGarvivikTheme theme)
        {
            var footer = ThemeHelper.GetFooterDrawable(theme, this);
            var textColors = ThemeHelper.GetTabTextColorStateList(theme);
            if (footer != null) {
                _tabBarShadow!.Visibility = _tabBar!.Visibility = ViewStates.Gone;
                _tabBarRich!.Visibility = ViewStates.Visible;
                _tabBarRich.Background = footer;
                ((ViewGroup.MarginLayoutParams)_tabBarRich.LayoutParameters!).TopMargin = (int)ViewHelper.DipToPixels(theme.TabBar.Height)
                                                                                           - Resources!.GetDimensionPixelOffset(Resource.Dimension.z_pixel_15sp);
                ((ViewGroup.MarginLayoutParams)_content!.LayoutParameters!).BottomMargin = Resources.GetDimensionPixelOffset(Resource.Dimension.z_pixel_30sp)
                                                                                           - (int)ViewHelper.DipToPixels(theme.TabBar.Height);

                foreach (var button in _tabBarRich.EnumerateChildren().OfType<Button>()) {
                    var kind = GetKindFromTabButton(button);
                    button.SetTextColor(textColors);
                    button.Background = ThemeHelper.GetTabDrawable(theme, this, kind)!;
                    // Only the Miscellaneous tab shows the new icon, and only while the view model
                    // flag is true. The icon is inset from the left by its own width plus 5sp, and
                    // from the top by 7sp here or by 9sp in the plain bar.
                    if (kind == MainTabContentKind.Miscellaneous && (ViewModel?.HasMiscellaneousNewIcon?.Value ?? false)) {
                        var newIcon = GetDrawable(Resource.Drawable.new_icon_s)!;
                        button.Foreground = new InsetDrawable(newIcon, (newIcon.IntrinsicWidth + Resources!.GetDimensionPixelOffset(Resource.Dimension.z_pixel_5sp)), Resources!.GetDimensionPixelOffset(Resource.Dimension.z_pixel_7sp), 0, 0);
                    }
                    else {
                        button.Foreground = null;
                    }
                }

                _newButtonRich!.SetImageDrawable(ThemeHelper.GetCenterButtonDrawable(theme, this));
            }
            else {
                _tabBarRich!.Visibility = ViewStates.Gone;
                _tabBarShadow!.Visibility = _tabBar!.Visibility = ViewStates.Visible;
                // The plain branch resets the rich bar and content margins to zero, so that
                // switching away from a rich theme leaves no offset behind.
                _tabBar.SetBackgroundColor(theme.TabBar.Background.ToAndroidColor());
                ((ViewGroup.MarginLayoutParams)_tabBarRich.LayoutParameters!).TopMargin = 0;
                ((ViewGroup.MarginLayoutParams)_content!.LayoutParameters!).BottomMargin = 0;

                foreach (var button in _tabBar.EnumerateChildren().OfType<Button>()) {
                    var kind = GetKindFromTabButton(button);
                    button.SetTextColor(textColors);
                    button.CompoundDrawableTintList = textColors;
                    if (kind == MainTabContentKind.Miscellaneous && (ViewModel?.HasMiscellaneousNewIcon?.Value ?? false)) {
                        var newIcon = GetDrawable(Resource.Drawable.new_icon_s)!;
                        button.Foreground = new InsetDrawable(newIcon, (newIcon.IntrinsicWidth + Resources!.GetDimensionPixelOffset(Resource.Dimension.z_pixel_5sp)), Resources!.GetDimensionPixelOffset(Resource.Dimension.z_pixel_9sp), 0, 0);
                    }
                    else {
                        button.Foreground = null;
                    }
                }

                _newButton!.ImageTintList = theme.TabBar.CenterButton.Foreground.ToColorStateList();
                _newButton.BackgroundTintList = theme.TabBar.CenterButton.Background.ToColorStateList();
            }
        }

        /// <summary>
        /// Ignored while the activity is not running; otherwise it forwards to the content of the
        /// primary navigation fragment, if any.
        /// </summary>
        private void InvokeMainAction()
        {
            if (!IsRunning.Value)
                return;

            (SupportFragmentManager.PrimaryNavigationFragment as MainTabNavigationFragment)
                ?.CurrentContent?.OnMainAction();
        }

        /// <summary>
        /// Swaps the visible tab. It finds the fragment tagged for the kind, hides the current
        /// primary fragment, records analytics, then adds a new fragment or shows the existing one
        /// and makes it primary. It then commits, executes the transaction at once and refreshes
        /// the options menu. It starts off the UI thread, and after each await it stops quietly if
        /// the fragment manager has been destroyed.
        /// </summary>
        private async Task SetContentByKindAsync(MainTabContentKind kind)
        {
            using var profiler = Profiler.Instance.CreateSession("MainTab.SetContentByKind", true, false);
            FragmentTransaction? fragmentTransaction = null;

            // Tabを切り替える時の処理
            // すでに在るfragmentと対象となるfragmentを取得する
            var instance = profiler.Profile("FindExisting", () => SupportFragmentManager.FindFragmentByTag(GetTagFromKind(kind)));

            if (SupportFragmentManager.PrimaryNavigationFragment is MainTabNavigationFragment currentNavigationFragment) {
                // Returning before anything is hidden makes a request for the kind already shown a
                // no-op.
                if (currentNavigationFragment.ContentKind == kind)
                    return;

                // 表示中のfragmentは非表示にする
                using (profiler?.Profile("HideExisting", ProfilerCategory.Logics)) {
                    await UIDispatcher.OnMainThread();
                    if (SupportFragmentManager.IsDestroyed) {
                        return;
                    }

                    // The outgoing content is told it was deselected before the hide is committed.
                    currentNavigationFragment.CurrentContent?.OnMainTabDeselected();
                    fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    fragmentTransaction.Hide(currentNavigationFragment);
                }
            }
                                     
            using (profiler?.Profile("TrackEvent", ProfilerCategory.Logics)) {
                // Fragmentの操作にともない画面遷移が発生するのでその前にトラッキング情報を送信しておく
                switch (kind) {
                    case MainTabContentKind.Calendar:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new CalendarTop());
                        break;
                    case MainTabContentKind.ToDo:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new ToDoTop());
                        break;
                    case MainTabContentKind.Miscellaneous:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new MiscellaneousTop());
                        break;
                }
            }

            if (instance is null) {
                MainTabNavigationFragment navigationFragment;
                using (profiler?.Profile("CreateFragment", ProfilerCategory.Logics)) {
                    // The prefetched fragment is used only for the initial kind while the task is
                    // still stored. ConfigureAwait(false) means the code may continue on a pool
                    // thread, which is why the main-thread switch follows.
                    navigationFragment = kind == Arguments.InitialContentKind && _prefetchTask is {} prefetchTask
                                         ? await prefetchTask.ConfigureAwait(false)
                                         : MainTabNavigationFragment.CreateInstance(
                                               IInitialContentFragmentArgs.GetDefaultArgsFrom(kind));

                    if (SupportFragmentManager.IsDestroyed) {
                        return;
                    }
                    // Cleared on both branches, so a prefetch is only usable by the first fragment
                    // this method creates.
                    _prefetchTask = null;
                }

                using (profiler?.Profile("OnMainThread", ProfilerCategory.Logics)) {
                    await UIDispatcher.OnMainThread();
                    if (SupportFragmentManager.IsDestroyed) {
                        return;
                    }
                }
                if (fragmentTransaction is null) {
                    using (profiler?.Profile("BeginTransaction", ProfilerCategory.Logics)) {
                        fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    }
                }
                using (profiler?.Profile("Add", ProfilerCategory.Logics)) {
                    // The tag from GetTagFromKind lets later swaps and ReselectTab find this
                    // fragment through FindFragmentByTag.
                    fragmentTransaction.Add(Resource.Id.content, navigationFragment, GetTagFromKind(kind));
                    fragmentTransaction.SetPrimaryNavigationFragment(navigationFragment);
                }
                using (profiler?.Profile("OnMainTabSelected", ProfilerCategory.Logics)) {
                    // False marks a newly added fragment; the existing-fragment branch passes
                    // true. In both branches the call happens before the commit.
                    navigationFragment.CurrentContent?.OnMainTabSelected(false);
                }
            }
            else {
                using (profiler?.Profile("OnMainThread", ProfilerCategory.Logics)) {
                    await UIDispatcher.OnMainThread();
                    if (SupportFragmentManager.IsDestroyed) {
                        return;
                    }
                }

                if (fragmentTransaction is null) {
                    using (profiler?.Profile("BeginTransaction", ProfilerCategory.Logics)) {
                        fragmentTransaction = SupportFragmentManager.BeginTransaction();
                    }
                }
                using (profiler?.Profile("Show", ProfilerCategory.Logics)) {
                    fragmentTransaction.Show(instance);
                    fragmentTransaction.SetPrimaryNavigationFragment(instance);
                }
                using (profiler?.Profile("OnMainTabSelected", ProfilerCategory.Logics)) {
                    (instance as MainTabNavigationFragment)?.CurrentContent?.OnMainTabSelected(true);
                }
            }

            using (profiler?.Profile("Commit", ProfilerCategory.Logics)) {
                // CommitAllowingStateLoss does not throw when the activity's state has already
                // been saved, which can happen because this method resumes after awaits.
                fragmentTransaction.CommitAllowingStateLoss();
            }

            using (profiler?.Profile("ExecutePendingTransactions", ProfilerCategory.Logics)) {
                // コミットが非同期で行われるので、定義してある順に処理が行われない
                // 即時コミットで対応することでCrashを回避する
                if (!SupportFragmentManager.IsDestroyed) {
                    SupportFragmentManager.ExecutePendingTransactions();
                }
            }

            using (profiler?.Profile("InvalidateOptionsMenu", ProfilerCategory.Logics)) {
                // toolbarのoptionmenuを更新して指定したビューにメニューを適用させる
                InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Called when a content fragment resumes. It rebuilds the toolbar tabs, applies the
        /// toolbar visibility and elevation, and adopts the fragment's status bar settings.
        /// </summary>
        public void OnContentResume(IMainTabContentFragment contentFragment)
        {
            // content fragmentのリソースに合わせてステータスバーの色やタブレイアウトの表示を変更
            var tabLayout = ToolbarTabLayout;
            tabLayout.RemoveAllTabs();
            // The tab layout is shown only when the content uses both the action bar and a tab
            // layout; otherwise it is Gone with no tabs.
            if (contentFragment.UseActionBar && contentFragment.UseTabLayout) {
                tabLayout.Visibility = ViewStates.Visible;
                contentFragment.OnCreateTabLayout(tabLayout);
            }
            else {
                tabLayout.Visibility = ViewStates.Gone;
            }

            FindViewById(Resource.Id.toolbar)!.Visibility = contentFragment.UseActionBar.ToViewState();
            FindViewById(Resource.Id.toolbar_container)!.Elevation
                = contentFragment.UseActionBarElevation
                ? Resources!.GetDimensionPixelSize(Resource.Dimension.z_pixel_2sp)
                : 0;

            _statusBarSettings = contentFragment.StatusBarSettings;
            // Requesting a new insets pass makes the insets handler from the constructor run again
            // under the new settings before the status bar is updated.
            ViewCompat.RequestApplyInsets(FindViewById(Android.Resource.Id.Content)!);
            ApplyStatusBarSettingsAsync(Window!.DecorView).Forget();
        }

        public int GetTabTopMargin() => ThemeHelper.GetTabTopMargin(GarvivikTheme.Current.Value, this);

        /// <summary>
        /// Starts unset (null) and is assigned through the interface.
        /// </summary>
        AdvertisementService IAdvertisementActivity.AdvertisementService { get; set; } = null!;
        /// <summary>
        /// Returns the frame found in OnViewCreated, so it is null before that point.
        /// </summary>
        FrameLayout IAdvertisementActivity.GetAdView() => _adFrame!;
        /// <summary>
        /// Disposables registered from ad code are released with the activity's lifetime.
        /// </summary>
        void IAdvertisementActivity.AddToLifetimeCleanable(IDisposable disposable)
            => disposable.AddTo(LifetimeCleanable);

        /// <summary>
        /// Only notifies when the fragment tagged for the kind is the current primary fragment.
        /// While a swap is still pending, a reselect is ignored.
        /// </summary>
        private void ReselectTab(MainTabContentKind kind)
        {
            var navigationFragment = SupportFragmentManager.FindFragmentByTag(GetTagFromKind(kind));
            if (!(SupportFragmentManager.PrimaryNavigationFragment is MainTabNavigationFragment current)
                || !ReferenceEquals(current, navigationFragment))
                return;
            current.CurrentContent?.OnMainTabReselected();
        }

        /// <summary>
        /// Waits until OnViewCreated has wired the callback, then shows the fragment. It returns
        /// true after ShowAsync completes.
        /// </summary>
        public async Task<bool> ShowPersistentBottomSheetAsync(IMainTabBottomSheetFragment fragment)
        {
            await _bottomSheetBehaviorInitialized.FirstAsync(x => x);

            await _bottomSheetCallback!.ShowAsync(fragment);

            return true;
        }

        /// <summary>
        /// A null drawable hides the overlay. Otherwise the drawable becomes its background, and
        /// its clicks reach ToolbarOverlayClicked.
        /// </summary>
        public void SetToolbarOverlay(Drawable? drawable)
        {
            if (drawable is null) {
                _toolbarOverlay!.Visibility = ViewStates.Gone;
            }
            else {
                _toolbarOverlay!.Background = drawable;
                _toolbarOverlay.Visibility = ViewStates.Visible;
            }
        }

        // ボトムシートが隠れた際の処理が呼ばれることを期待する（awaitは実装を簡単にするためのもの）
        public Task<bool> HidePersistentBottomSheetAsync() => _bottomSheetCallback?.HideAsync() ?? Task.FromResult(false);

        /// <summary>
        /// A back press first closes the bottom sheet when one is open; the default back handling
        /// runs only when the sheet is already hidden.
        /// </summary>
        public override void OnBackPressed() {
            if (_bottomSheetCallback!.Hide()) {
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Manages the single fragment in the persistent sheet. It forwards slide and state events
        /// to that fragment's own callback, republishes its results, and removes the fragment when
        /// the sheet hides.
        /// </summary>
        private class MainTabBottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
        {
            /// <summary>
            /// One fixed tag means at most one sheet fragment can be found and removed by tag.
            /// </summary>
            private const string _bottomSheetFragmentTag = "MainTabBottomSheetCallbackBottomSheetFragment";
            [IdRes]
            private const int _containerId = Resource.Id.persistent_bottom_sheet;

            private readonly FragmentManager _fragmentManager;
            private readonly BottomSheetBehavior _behavior;
            /// <summary>
            /// Assigning a new subscription disposes the previous one, so only the latest
            /// fragment's results reach OnResult.
            /// </summary>
            private readonly SerialDisposable _resultListener = new SerialDisposable();
            private readonly ReactiveProperty<BottomSheetState> _currentState = new ReactiveProperty<BottomSheetState>();
            private readonly Subject<IMainTabBottomSheetResult> _onResult = new Subject<IMainTabBottomSheetResult>();
            public IObservable<IMainTabBottomSheetResult> OnResult => _onResult;
            public IReadOnlyReactiveProperty<BottomSheetState> CurrentState => _currentState;

            /// <summary>
            /// The callback of the fragment being shown. Slide and state events are forwarded to
            /// it.
            /// </summary>
            private BottomSheetBehavior.BottomSheetCallback? _baseCallback;
            /// <summary>
            /// Completion action for a pending HideAsync, run once when the sheet reaches Hidden.
            /// </summary>
            private Action? _onHiddenOnce;

            /// <summary>
            /// A fragment already in the container after recreation is adopted and shown again
            /// without being added a second time.
            /// </summary>
            public MainTabBottomSheetCallback(FragmentManager fragmentManager, BottomSheetBehavior behavior)
            {
                _fragmentManager = fragmentManager;
                _behavior = behavior;

                // アプリの動作再開時に表示されるはずのFragmentを引き継ぐ
                if (_fragmentManager.FindFragmentById(_containerId) is IMainTabBottomSheetFragment current) {
                    ShowAsyncCore(current).Forget();
                }
            }

            public override void OnSlide(View? bottomSheet, float slideOffset)
            {
                _baseCallback?.OnSlide(bottomSheet, slideOffset);
            }

            public override void OnStateChanged(View? bottomSheet, int newState)
            {
                // The cast relies on BottomSheetState having the same numeric values as
                // BottomSheetBehavior's state constants.
                var state = (BottomSheetState)newState;
                _currentState.Value = state;

                // hiddenの場合はFragmentを削除
                if (state == BottomSheetState.Hidden) {
                    if (_fragmentManager.FindFragmentByTag(_bottomSheetFragmentTag) is {} fragment)
                        _fragmentManager.BeginTransaction().Remove(fragment).CommitAllowingStateLoss();
                }

                // The fragment's callback is notified after its removal has been scheduled. A
                // pending HideAsync completes only after that.
                _baseCallback?.OnStateChanged(bottomSheet, newState);

                if (state == BottomSheetState.Hidden)
                    _onHiddenOnce?.Invoke();
            }

            /// <summary>
            /// Any current sheet is hidden and awaited first, so the old fragment is removed before
            /// the new one is added under the same tag.
            /// </summary>
            public async Task ShowAsync(IMainTabBottomSheetFragment fragment)
            {
                await HideAsync();
                _fragmentManager.BeginTransaction()
                    .Add(_containerId, fragment.Fragment, _bottomSheetFragmentTag)
                    .Commit();

                await ShowAsyncCore(fragment);
            }

            /// <summary>
            /// Adopts the fragment's callback and result stream, then collapses the sheet on the UI
            /// thread so it becomes visible.
            /// </summary>
            private async Task ShowAsyncCore(IMainTabBottomSheetFragment fragment)
            {
                _baseCallback = fragment.GetCallback();
                _resultListener.Disposable = fragment.OnResult.SubscribeWeakWithLogging(x => _onResult.OnNext(x));

                await UIDispatcher.DispatchTaskAsync(() => _behavior.State = BottomSheetBehavior.StateCollapsed, true);
            }

            // すでに隠れていたらすぐに帰ってくるTaskを、隠れたら帰ってくるTaskを返す
            public Task<bool> HideAsync()
            {
                // Returns false immediately when the sheet is already hidden. Otherwise the task
                // completes with true when OnStateChanged reports Hidden.
                if (_behavior.State == BottomSheetBehavior.StateHidden)
                    return Task.FromResult(false);

                var tcs = new TaskCompletionSource<bool>();
                // The action clears itself so a later hidden transition cannot call SetResult on
                // the completed source a second time.
                _onHiddenOnce = () => {
                    tcs.SetResult(true);
                    _onHiddenOnce = null;
                };
                _behavior.State = BottomSheetBehavior.StateHidden;

                return tcs.Task;
            }

            /// <summary>
            /// Synchronous counterpart of HideAsync that does not wait. It returns true only when
            /// the sheet was not already hidden.
            /// </summary>
            public bool Hide()
            {
                if (_behavior.State == BottomSheetBehavior.StateHidden) {
                    return false;
                }

                _behavior.State = BottomSheetBehavior.StateHidden;
                return true;
            }
        }

        #region Utils
        
        /// <summary>
        /// For Calendar this gives MainTabContentKind's full type name followed by ".Calendar", so
        /// each kind has one distinct fragment tag.
        /// </summary>
        private static string GetTagFromKind(MainTabContentKind kind)
            => $"{typeof(MainTabContentKind).FullName}.{kind}";
        
        /// <summary>
        /// The Tag must be a string naming a kind; Enum.TryParse also accepts numeric strings. A
        /// null Tag fails the parse and throws FormatException, while a non-string Tag fails the
        /// cast.
        /// </summary>
        private static MainTabContentKind GetKindFromTabButton(View tabButton)
        {
            if (!Enum.TryParse((string)tabButton.Tag, out MainTabContentKind kind))
                throw new FormatException($"Invalid kind: {tabButton.Tag}");
            return kind;
        }
        
        #endregion
    }
}
