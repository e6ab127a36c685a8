/*
 * Hosts one calendar perspective at a time (vertical or horizontal monthly, multiple-days or
 * daily) as a child fragment, tagged by its perspective type, and switches between them whenever
 * the view model's current perspective type changes. CreateInstance starts building the initial
 * perspective on a background thread, and the first TransitPerspectiveAsync call with no current
 * child consumes that result. SetupView subscribes to month and type changes, then runs start-up
 * on the thread pool: first transition, waiting for the child to be showable, launch reporting,
 * the update page and the theme-expired dialog. Tab events, menu actions, dialog results and stamp
 * placing are forwarded to whichever perspective is current, looked up by tag. When the view model
 * requests reconstruction, every child is cleaned up, removed and rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using Garvivik.Shared;
using MessagePack;
using AndroidXFragment = AndroidX.Fragment.App.Fragment;
using AndroidXFragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Garvivik.Client;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using static Garvivik.Client.Infrastructures.PreferencesStorage;
using Garvivik.Client.Reactive.Linq;
using Garvivik.Client.Stamps;
using Garvivik.Client.Themes;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Implements IActionBarBackground to report the calendar action bar style, and
    /// IStampPlaceableFragment to pass stamp placing through to the current child.
    /// </summary>
    public class CalendarFragment : MainTabContentFragment<CalendarFragment.Args, CalendarViewModel>, IActionBarBackground, IStampPlaceableFragment
    {
        protected override bool RequireApplicationStarted => true;
        /// <summary>
        /// Reads the same reconstruction flag that the constructor subscription and SetupView use,
        /// so resuming reloads whenever the view model asks for a rebuild.
        /// </summary>
        protected override bool RequireReloadOnResumedCore => ViewModel.RequireReconstruct.Value;
        /// <summary>
        /// True only when the application did not come from a normal run, meaning FromNormalRun is
        /// false.
        /// </summary>
        protected override bool WaitForCalendarInitialize
        {
            get
            {
                var application = PlatformGarvivikApplication.Current;
                return !application.FromNormalRun;
            }
        }

        /// <summary>
        /// The prefetch starts here, before the fragment has a view, so the first perspective can
        /// be built while the view is still being created.
        /// </summary>
        public static CalendarFragment CreateInstance(Args args)
        {
            var fragment = args.CreateFragment();
            fragment.BeginPrefetch(args);
            return fragment;
        }

        /// <summary>
        /// カレンダービューのパースペクティブを切り替えるのに required な view が create されるのを待たずに prefetch を開始して高速化する
        /// </summary>
        public void BeginPrefetch(Args args)
        {
            // Calls GetOrCreatePerspective with needsToGetPrevious false, so it never looks for an
            // existing child and always yields a new instance with no fragment to remove. The date
            // falls back to the clock's current user date, and the drawer setting falls back to
            // the view model default. The stored task is awaited at most once, by the first
            // transition that has no current perspective.
            _prefetchTask = Task.Run(() =>
            {
                // This is a root profiler session, passed down as the parent of
                // GetOrCreatePerspective's child session.
                using var profilerSession = Profiler.Instance.CreateSession("CalendarFragment.Prefetch", true, false);
                return GetOrCreatePerspective(
                    CalendarViewModel.GetInitialPerspectiveType(),
                    args.InitialDate ?? GarvivikApplication.Current.Clock.Now().UserDate,
                    args.ShowDrawerOverride ?? CalendarViewModel.GetInitialShowDrawer(),
                    false,
                    profilerSession);
            });
        }

        public CalendarFragment()
        {
            // TransitPerspectiveAsync sets its Disposable to null, which disposes whatever it held
            // before each switch. The SerialDisposable itself lives as long as the fragment.
            _currentPerspectiveDisposable = new SerialDisposable().AddTo(LifetimeCleanable);

            // Only true values pass the filter. The callback re-reads Value so nothing is done if
            // the flag is already false again by the time the callback runs.
            ViewModel.RequireReconstruct
                .Where(x => x)
                .SubscribeWeakWithLogging(x =>
                {
                    if (!ViewModel.RequireReconstruct.Value) return;

                    // Cleanup happens in every case, but removal and rebuilding happen only while
                    // running. Otherwise SetupView and RequireReloadOnResumedCore, which read the
                    // same flag, handle the rebuild later.
                    CleanupAllChildren();

                    if (IsRunning.Value)
                    {
                        RemoveAllChildren();
                        // A null current type makes the transition treat this as a first show.
                        // After RemoveAllChildren no tagged child exists, so either a pending
                        // prefetch result is used or a new perspective is created for today's
                        // date.
                        TransitPerspectiveAsync(null, ViewModel.CurrentPerspectiveType.Value, true).Forget();
                    }
                })
                .AddTo(LifetimeCleanable);

            // Canceled picks are ignored. Otherwise the current perspective, if one is attached
            // under its tag, scrolls to the chosen date.
            this.RegisterOnViewResult<DatePickerBottomSheetDialog.Result>(x =>
            {
                if (x.IsCanceled) return;

                var perspective = GetPerspective(ViewModel.CurrentPerspectiveType.Value);
                perspective?.MoveTo(x.SelectedDate);
            });
            // TypeSelected only changes CurrentPerspectiveType; the Pairwise subscription in
            // SetupView performs the actual switch. Move opens a date picker seeded with the
            // current date, and its result comes back through the handler registered just above.
            this.RegisterOnViewResult<CalendarViewSelectionBottomSheetDialog.Result>(async result =>
            {
                switch (result.State)
                {
                    case CalendarViewSelectionBottomSheetDialog.ResultState.TypeSelected:
                        ViewModel.CurrentPerspectiveType.Value = result.SelectedType;
                        break;
                    case CalendarViewSelectionBottomSheetDialog.ResultState.Search:
                        this.StartActivityIfAttached<CalendarSearchActivity>(new CalendarSearchActivity.Args());
                        break;
                    case CalendarViewSelectionBottomSheetDialog.ResultState.Move:
                        await DatePickerBottomSheetDialog
                            .Create(DatePickerCalendarFragment.Args.CreateForMovingDate(ViewModel.CurrentDate.Value))
                            .ShowAsync(this);
                        break;
                    case CalendarViewSelectionBottomSheetDialog.ResultState.Settings:
                        this.StartActivityForResult<CalendarItemSourceVisibilitySelectionActivity>(
                            new CalendarItemSourceVisibilitySelectionActivity.Args());
                        break;
                }
            });
            // The result's content is not inspected; returning from the visibility settings screen
            // always triggers a full reset.
            this.RegisterOnViewResult<CalendarItemSourceVisibilitySelectionActivity.Result>(async _ =>
            {
                await ViewModel.ResetAllAsync();
            });

            // Opening the selection sheet dismisses any hint balloon and marks its tutorial as
            // shown, so ShowHintIfNeededAsync will not offer the balloon again.
            RegisterMenuAction(Resource.Id.calendarSettings, _ =>
            {
                _hintBalloonPopup?.Dismiss();
                ViewModel.UpdateTutorialShown(ViewsToShowHint.CalendarViewSelection);
                return CalendarViewSelectionBottomSheetDialog.Create(ViewModel.CurrentPerspectiveType.Value).ShowAsync(this);
            });
        }

        protected override void OnCreateCore(FragmentOnCreateArgs args)
        {
            base.OnCreateCore(args);

            // カレンダーは MainTabContentFragment 共通設定でオプションメニューを非表示化しているが、ツールバー中央の月が表示するために表示は必須
            HasOptionsMenu = true;
        }

        protected override void OnResumeCore(FragmentOnResumeArgs args)
        {
            using var _ = ProfilerSession?.CreateChildSession("OnResumeCore", PlatformProfilerCategory.CustomViewLifecycle);
            base.OnResumeCore(args);

            // Onboarding and hint checks run only when this fragment is the tab content currently
            // shown.
            if (MainTabActivity?.CurrentContent != this) return;

            // ConfigureAwait(false) lets the check continue off the main thread, so the local
            // function switches back to the main thread and re-checks attachment before
            // RequireContext, which needs an attached fragment.
            async Task ShowOnboardingIfNeededAsync()
            {
                if (await OnboardingActivity.Args.CreateIfNeededAsync(args.IsFirstCall).ConfigureAwait(false) is { } info)
                {
                    await UIDispatcher.OnMainThread();
                    if (this.IsAttached("Fragment がアタッチされていません"))
                    {
                        info.Start(RequireContext());
                    }
                }
            }
            // The profiler session may be null, hence the null-conditional call. The task is
            // started and not awaited, so OnResumeCore returns immediately.
            using (_?.Profile("ShowOnboardingIfNeededAsync", ProfilerCategory.Logics))
            {
                ShowOnboardingIfNeededAsync().Forget();
            }

            using (_?.Profile("ShowHintIfNeededAsync", ProfilerCategory.Logics))
            {
                ShowHintIfNeededAsync().Forget();
            }
        }
        /// <summary>
        /// Clearing the field matters because ShowHintIfNeededAsync shows a balloon only while
        /// _hintBalloonPopup is null.
        /// </summary>
        protected override void OnPauseCore(FragmentOnPauseArgs args)
        {
            base.OnPauseCore(args);
            _hintBalloonPopup?.Dismiss();
            _hintBalloonPopup = null;
        }

        /// <summary>
        /// For example, CalendarPerspectiveType.Daily produces the tag "CalendarFragment_Daily".
        /// Each type has exactly one tag, so at most one child per type is found.
        /// </summary>
        private static string GetTag(CalendarPerspectiveType type) => $"{nameof(CalendarFragment)}_{type}";

        /// <summary>
        /// Returns null when no child has the tag, or when the child found is not an
        /// ICalendarPerspective.
        /// </summary>
        private ICalendarPerspective GetPerspective(CalendarPerspectiveType type)
            => ChildFragmentManager.FindFragmentByTag(GetTag(type)) as ICalendarPerspective;

        /// <summary>
        /// Reuses the tagged child when needsToGetPrevious is set and one exists, except for
        /// Monthly when the existing fragment's class no longer matches the configured monthly
        /// type. Example: if a HorizontalCalendarFragment is attached but the setting is Vertical,
        /// a new VerticalCalendarFragment is created and the horizontal one is returned as
        /// oldToRemove. For MultipleDays and Daily, creation happens only when no previous child
        /// exists, so oldToRemove is null for them.
        /// </summary>
        private (ICalendarPerspective perspective, bool newlyCreated, ICalendarPerspective oldToRemove) GetOrCreatePerspective(
            CalendarPerspectiveType type,
            UserDate initialDate,
            bool showDrawer,
            bool needsToGetPrevious,
            IProfilerSession parentSession = null)
        {
            using var session = parentSession?.CreateChildSession("GetOrCreatePerspective", PlatformProfilerCategory.CustomViewLifecycle);

            ICalendarPerspective previous = null;
            using (session?.Profile("GetOrCreatePerspective.GetPerspective", ProfilerCategory.Logics))
            {
                if (needsToGetPrevious)
                {
                    previous = GetPerspective(type);
                }
            }

            // An unrecognised monthly type maps to false, so the existing child is never reused
            // for it and a new monthly fragment is created.
            if (previous != null && (type != CalendarPerspectiveType.Monthly || ViewModel.GetMonthlyCalendarType() switch
            {
                MonthlyCalendarType.Vertical => previous.Fragment is VerticalCalendarFragment,
                MonthlyCalendarType.Horizontal => previous.Fragment is HorizontalCalendarFragment,
                _ => false,
            })) return (previous, false, null);

            using var _ = session?.Profile("GetOrCreatePerspective.CreateInstance", ProfilerCategory.Logics);

            // Any monthly type other than Vertical creates the horizontal fragment.
            return type switch
            {
                CalendarPerspectiveType.Monthly =>
                    ViewModel.GetMonthlyCalendarType() == MonthlyCalendarType.Vertical ?
                        (VerticalCalendarFragment.CreateInstance(initialDate, showDrawer), true, previous) :
                        (HorizontalCalendarFragment.CreateInstance(initialDate, showDrawer), true, previous),
                CalendarPerspectiveType.MultipleDays => (MultipleDaysCalendarFragment.CreateInstance(initialDate), true, null),
                CalendarPerspectiveType.Daily => (DailyCalendarFragment.CreateInstance(initialDate), true, null),
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        /// <summary>
        /// After every await the method re-checks attachment and returns null if the fragment was
        /// detached. It finds the current child, obtains the destination from the prefetch or
        /// GetOrCreatePerspective, registers it with the view model, and then, on the main thread,
        /// applies one transaction: detach the current child, remove any outdated monthly fragment,
        /// and add the new child under its tag or re-attach the reused one.
        /// </summary>
        private async Task<ICalendarPerspective> TransitPerspectiveAsync(CalendarPerspectiveType? currentType, CalendarPerspectiveType destinationType, bool hideOthers, IProfilerSession parentSession = null)
        {
            using var session = parentSession?.CreateChildSession("TransitPerspectiveAsync", PlatformProfilerCategory.CustomViewLifecycle);
            if (!this.IsAttached("Fragment がアタッチされていない状態で TransitPerspectiveAsync が呼ばれました。")) return null;

            // The persistent bottom sheet is hidden only for user-driven switches. The initial
            // transition from RunInitializeAsync passes false.
            if (hideOthers)
            {
                await RequireMainTabActivity().HidePersistentBottomSheetAsync();
                if (!this.IsAttached("TransitPerspectiveAsync [HidePersistentBottomSheetAsync] 実行中にデタッチが検出されました。")) return null;
            }

            // Disposes whatever the serial disposable held before the new perspective takes over.
            _currentPerspectiveDisposable.Disposable = null;
            var today = GarvivikApplication.Current.Clock.Now().UserDate;
            ICalendarPerspective current;
            using (session?.Profile("GetCurrent", ProfilerCategory.Logics))
            {
                current = currentType.SelectMany(x => GetPerspective(x));
            }

            ICalendarPerspective destination;
            bool newlyCreated;
            ICalendarPerspective oldToRemove;
            // No current child means a first show, or a show after all children were removed. Only
            // this path can use the prefetched result.
            if (current == null)
            {
                if (_prefetchTask == null)
                {
                    using (session?.Profile("CreatePerspectiveWithoutCurrent", ProfilerCategory.Logics))
                    {
                        (destination, newlyCreated, oldToRemove) =
                            GetOrCreatePerspective(destinationType, today, ViewModel.ShouldShowDrawer, true, session);
                    }
                }
                else
                {
                    using (session?.Profile("WaitForPrefetch", ProfilerCategory.Logics))
                    {
                        (destination, newlyCreated, oldToRemove) = await _prefetchTask.ConfigureAwait(false);

                        if (!this.IsAttached("TransitPerspectiveAsync [WaitForPrefetch] 実行中にデタッチが検出されました。")) return null;
                    }
                }
            }
            else
            {
                using (session?.Profile("CreatePerspectiveWithCurrent", ProfilerCategory.Logics))
                {
                    (destination, newlyCreated, oldToRemove) = GetOrCreatePerspective(
                        destinationType, current.ViewModel.DateForAnotherPerspective, ViewModel.ShouldShowDrawer, true, session);
                }
            }
            // Cleared on every path that reaches this point, so the prefetch is used at most once.
            // Later transitions without a current child create fresh perspectives.
            _prefetchTask = null;

            using (session?.Profile("RegisterCurrentChildAsync", ProfilerCategory.Logics))
            {
                // The view model is told about the new and previous child view models before any
                // fragment transaction runs.
                await ViewModel.RegisterCurrentChildAsync(
                    destination.ViewModel, current?.ViewModel, newlyCreated, session).ConfigureAwait(false);
                if (!this.IsAttached("TransitPerspectiveAsync [RegisterCurrentChildAsync] 実行中にデタッチが検出されました。")) return null;
            }

            using (session?.Profile("OnMainThread", ProfilerCategory.Logics))
            {
                await UIDispatcher.OnMainThread();
                if (!this.IsAttached("TransitPerspectiveAsync [OnMainThread] 実行中にデタッチが検出されました。")) return null;
            }

            // CommitAllowingStateLoss lets the commit proceed instead of throwing if the activity
            // has already saved its state.
            var transaction = ChildFragmentManager.BeginTransaction();
            if (current != null) transaction.Detach(current.Fragment);
            if (oldToRemove != null) transaction.Remove(oldToRemove.Fragment);
            if (newlyCreated)
            {
                // The tag added here is what GetPerspective and GetChildFragments later search
                // for. A reused child was detached by an earlier switch, which keeps it in the
                // manager, so it only needs Attach.
                transaction.Add(Resource.Id.calendarFragmentContainer, destination.Fragment, GetTag(destinationType));
            }
            else
            {
                transaction.Attach(destination.Fragment);
            }
            using (session?.Profile("Commit", ProfilerCategory.Logics))
            {
                transaction.CommitAllowingStateLoss();
            }

            using (session?.Profile("ToolbarIconUpdater", ProfilerCategory.Logics))
            {
                (Activity as Android.App.Activity)?.InvalidateOptionsMenu();
            }
            using (session?.Profile("ListenReconstuctionIfNeeded", ProfilerCategory.Logics))
            {
                ViewModel.ListenReconstuctionIfNeeded();
            }
            return destination;
        }

        /// <summary>
        /// Holds the disposable tied to the current perspective and is cleared at the start of each
        /// transition.
        /// </summary>
        private readonly SerialDisposable _currentPerspectiveDisposable;
        /// <summary>
        /// Non-null only while a hint balloon is shown; a null value is the condition for showing
        /// one.
        /// </summary>
        private PopupWindow _hintBalloonPopup;
        /// <summary>
        /// Set by BeginPrefetch and cleared by the first TransitPerspectiveAsync that reaches the
        /// fragment-building step.
        /// </summary>
        private Task<(ICalendarPerspective perspective, bool newlyCreated, ICalendarPerspective oldToRemove)> _prefetchTask;

        #region Overrides of GarvivikFragmentBase

        ActionBarBackgroundKind IActionBarBackground.ActionBarBackground => ActionBarBackgroundKind.Calendar;

        /// <summary>
        /// The title stays empty because the menu's action view shows the year and month instead.
        /// </summary>
        public override string Title => "";

        public override bool UseActionBarElevation => false;

        protected override int LayoutResource => Resource.Layout.fragment_container;

        protected override CalendarViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new(lifecycle);

        /// <summary>
        /// InitializeAsync is started and not awaited, so view setup goes on in parallel with it.
        /// </summary>
        protected override void InitializeViewModel(CalendarViewModel viewModel, Args args) => viewModel.InitializeAsync().Forget();

        /// <summary>
        /// Stale children are removed first when reconstruction is pending. The subscription task
        /// and initialization then run on the thread pool in parallel, and initialization awaits
        /// the subscription task before it reports launch completion.
        /// </summary>
        protected override void SetupView(CalendarViewModel viewModel, View view)
        {
            using var profilerSession = ProfilerSession?.CreateChildSession("SetupView", PlatformProfilerCategory.CustomViewLifecycle);

            if (!this.IsAttached("Fragment がアタッチされていない状態で SetupView が呼ばれました。")) return;

            if (viewModel.RequireReconstruct.Value)
            {
                using (profilerSession?.Profile("RemoveAllChildren", ProfilerCategory.Logics))
                {
                    RemoveAllChildren();
                }
            }

            Task subscriptionTask;
            using (profilerSession?.Profile("RunSubscriptionTask", ProfilerCategory.Logics))
            {
                // 子からの通知を受けるタスクのスケジューリング
                subscriptionTask = Task.Run(() =>
                {
                    if (!this.IsAttached("Fragment の SetupView [RunSubscriptionTask] 実行中にデタッチが検知されました。")) return;

                    // Each distinct month change invalidates the options menu, which rewrites the
                    // toolbar's year and month text.
                    ViewModel.CurrentMonth
                        .DistinctUntilChanged()
                        .SubscribeWeakWithLogging(_ => (Activity as Android.App.Activity)?.InvalidateOptionsMenu())
                        .AddTo(SetupViewCleanable);

                    // Each change of type is paired with the previous one and passed to
                    // TransitPerspectiveAsync. Switch drops an older transition's result once a
                    // newer one starts, although the older task itself keeps running.
                    viewModel.CurrentPerspectiveType
                        .Pairwise()
                        .Select(x => TransitPerspectiveAsync(x.Previous, x.Current, true).ToObservable())
                        .Switch()
                        .Subscribe()
                        .AddTo(SetupViewCleanable);
                });
            }

            using (profilerSession?.Profile("RunInitializeAsync", ProfilerCategory.Logics))
            {
                // OnCreateViewCore と並列化
                Task.Run(() => RunInitializeAsync().Forget()).Forget();
            }

            // The steps run in a fixed order. The first transition is followed by a wait until the
            // child can show, then a wait for the subscriptions, then launch reporting, the update
            // page, the theme notice and a menu refresh.
            async Task RunInitializeAsync()
            {
                if (!this.IsAttached("Fragment の SetupView [RunInitializeAsync] 実行中にデタッチが検知されました。")) return;

                using var profilerSession = Profiler.Instance.CreateSession("CalendarFragment.Initialize", true, false);

                ICalendarPerspective destinationFragment;
                using (profilerSession?.Profile("TransitPerspectiveAsync", ProfilerCategory.Logics))
                {
                    var destination = ViewModel.CurrentPerspectiveType.Value;
                    // Passing a default current type and false for hideOthers makes this the
                    // first-show path, which uses the prefetch if one is pending and leaves the
                    // bottom sheet alone. A null result means the fragment detached during the
                    // transition.
                    destinationFragment = await TransitPerspectiveAsync(default, destination, false, profilerSession).ConfigureAwait(false);
                    if (destinationFragment == null) return;
                    if (!this.IsAttached("Fragment の SetupView [TransitPerspectiveAsync] 実行中にデタッチが検知されました。")) return;
                }

                using (profilerSession?.Profile("WaitChildPreparation", ProfilerCategory.Logics))
                {
                    // FirstAsync with a predicate completes on the first true value of CanShow, so
                    // launch is not reported until the child is ready to display.
                    await destinationFragment.ViewModel.CanShow.FirstAsync(x => x).ToTask().ConfigureAwait(false);
                    if (!this.IsAttached("Fragment の SetupView [WaitChildPreparation] 実行中にデタッチが検知されました。")) return;
                }

                using (profilerSession?.Profile("WaitForSubscription", ProfilerCategory.Logics))
                {
                    // Awaiting here ensures the month and type subscriptions exist before launch
                    // is reported.
                    await subscriptionTask.ConfigureAwait(false);
                    if (!this.IsAttached("Fragment の SetupView [WaitForSubscription] 実行中にデタッチが検知されました。")) return;
                }

                using (profilerSession?.Profile("ReportLaunchCompleted", ProfilerCategory.Logics))
                {
                    GarvivikApplication.Current.Initialization.ReportLaunchCompleted();
                }

                using (profilerSession?.Profile("NotifyInitialViewShown", ProfilerCategory.Logics))
                {
                    ViewModel.NotifyInitialViewShown();
                }

                using (profilerSession?.Profile("UpdateInfo", ProfilerCategory.Logics))
                {
                    // VisitNewVersionAnnouncement below runs whether or not the page was opened
                    // here.
                    if (!viewModel.IsNewVersionAnnouncementVisited())
                    {
                        await UIDispatcher.OnMainThread();
                        if (!this.IsAttached("Fragment の SetupView [UpdateInfo] 実行中にデタッチが検知されました。")) return;

                        StartActivity(new WebContentsActivity.Args(
                                new WebContentsViewModel.UpdateInfoContents())
                            .ToIntent(Context));
                    }
                }
                using (profilerSession?.Profile("VisitNewVersionAnnouncement", ProfilerCategory.Logics))
                {
                    viewModel.VisitNewVersionAnnouncement();
                }

                using (profilerSession?.Profile("ThemeExpiredNotification", ProfilerCategory.Logics))

                    if (GarvivikApplication.Current.PreferencesStorage.GetBoolean(Key.ThemeExpiredNotification) == true)
                    {
                        GarvivikApplication.Current.PreferencesStorage.Remove(Key.ThemeExpiredNotification);

                        await UIDispatcher.OnMainThread();
                        if (!this.IsAttached("Fragment の SetupView [ThemeExpiredNotification] 実行中にデタッチが検知されました。")) return;

                        ThemeExpiredDialog.Create().ShowOnRunningAsync(this, SetupViewCleanable).Forget();
                    }


                using (profilerSession?.Profile("ToolbarIconUpdater", ProfilerCategory.Logics))
                {
                    (Activity as Android.App.Activity)?.InvalidateOptionsMenu();
                }
            }
        }

        /// <summary>
        /// The hint check runs on every selection, but the current perspective is notified only
        /// when the tab content already existed.
        /// </summary>
        protected override void OnMainTabSelectedCore(bool existing)
        {
            base.OnMainTabSelectedCore(existing);
            ShowHintIfNeededAsync().Forget();

            if (existing) GetPerspective(ViewModel.CurrentPerspectiveType.Value)?.OnMainTabSelected();
        }

        /// <summary>
        /// Registers a handler with the application's launch notification from a thread-pool task.
        /// On the first qualifying run the handler only records the CalendarFirst tutorial and
        /// returns, so the settings balloon can appear only on a later selection or resume. The
        /// balloon is created on the UI thread, and closing it marks CalendarViewSelection as
        /// shown.
        /// </summary>
        private Task ShowHintIfNeededAsync() => Task.Run(() =>
        {
            GarvivikApplication.Current.Initialization.RegisterHandlerOnLaunched(() =>
            {
                if (!IsRunning.Value || !this.IsAttached("Fragment がアタッチされていません")) return;

                if (!ViewModel.GetIsTutorialShown(ViewsToShowHint.CalendarFirst))
                {
                    ViewModel.UpdateTutorialShown(ViewsToShowHint.CalendarFirst);
                    return;
                }

                // 「カレンダーの設定はこちらから」バルーン表示
                if (ViewModel.GetIsTutorialShown(ViewsToShowHint.CalendarViewSelection) == false &&
                    _hintBalloonPopup == null)
                {
                    UIDispatcher.DispatchAndForget(() =>
                        {
                            // State is re-checked because the dispatched action runs later on the
                            // UI thread, when the fragment may no longer be running or attached.
                            if (!IsRunning.Value || !this.IsAttached("Fragment がアタッチされていません")) return;

                            var balloon = new HintBalloonView(RequireContext()) { };
                            balloon.SetText(Resource.String.calendar_settings_hint_text);
                            _hintBalloonPopup = balloon
                                .Show(
                                    View,
                                    new Android.Graphics.Point(
                                        (int)6f.DipToPixels(), // 6dp は HintBalloonView で設定したりているポインター
                                        MainTabActivity?.SupportActionBar.Height ?? 0),
                                    GravityFlags.Bottom | GravityFlags.Left,
                                    GravityFlags.Top | GravityFlags.Right,
                                    () => ViewModel.UpdateTutorialShown(ViewsToShowHint.CalendarViewSelection));
                        });
                }
            });
        });

        /// <summary>
        /// The current perspective is notified, and any balloon is dismissed and cleared so it can
        /// be shown again on a later selection.
        /// </summary>
        public override void OnMainTabDeselected()
        {
            base.OnMainTabDeselected();
            GetPerspective(ViewModel.CurrentPerspectiveType.Value)?.OnMainTabDeselected();
            _hintBalloonPopup?.Dismiss();
            _hintBalloonPopup = null;
        }

        #region Options menu

        /// <summary>
        /// Stretches the month action view to the screen width minus 32dp for each other menu item
        /// and minus its left padding. Example: a 1080px-wide display at density 3 with two other
        /// items gives 1080 - 96 × 2 - paddingLeft, which is 888px when the padding is zero.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (!this.IsAttached("Fragment がアタッチされていません")) return;

            inflater.Inflate(Resource.Menu.calendar, menu);
            var actionView = menu.FindItem(Resource.Id.calendarActionMonth).ActionView;
            var layout = actionView.LayoutParameters;
            var displayMetrics = new Android.Util.DisplayMetrics();
            ((Android.App.Activity)RequireActivity()).WindowManager.DefaultDisplay.GetRealMetrics(displayMetrics);
            actionView.LayoutParameters = layout;
            layout.Width =
                displayMetrics.WidthPixels
                - (int)32f.DipToPixels()
                * Enumerable.Range(0, menu.Size()).Select(x => menu.GetItem(x)).Count(x => x.ItemId != Resource.Id.calendarActionMonth)
                - actionView.PaddingLeft;
            actionView.LayoutParameters = layout;

            // The month and perspective type may not have values yet when the menu is first
            // created, so each refresh is conditional.
            if (ViewModel.CurrentMonth.HasValue)
            {
                UpdateActionViewToolbarIcon(ViewModel.CurrentMonth.Value);
            }

            if (ViewModel.CurrentPerspectiveType.HasValue)
            {
                UpdateActionViewCalendarTypeIcon(ViewModel.CurrentPerspectiveType.Value);
            }

            // Writes the year and the month number followed by 月 into the action view, and tints
            // both texts with the current theme's navigation bar foreground. It returns quietly if
            // the view or either TextView is missing.
            void UpdateActionViewToolbarIcon(UserMonth month)
            {
                var actionView = menu.FindItem(Resource.Id.calendarActionMonth)?.ActionView;
                if (actionView == null) return;

                var year = actionView.FindViewById<TextView>(Resource.Id.year);
                var month01 = actionView.FindViewById<TextView>(Resource.Id.month);

                if (year == null) return;
                if (month01 == null) return;

                year.Text = month.Year.ToString();
                month01.Text = $"{month.Month}月";

                var color = CurrentTheme.Current.Value.NavigationBar.Foreground.ToAndroidColor();
                year.SetTextColor(color);
                month01.SetTextColor(color);
            }

            // Swaps the calendarIcon layer of the settings icon, keeping the old layer's bounds.
            // Daily uses the day image, MultipleDays the three-day image, and any other type the
            // month image. The tint comes from the activity's theme, or from the application theme
            // when the activity is not a GarvivikActivityBase.
            void UpdateActionViewCalendarTypeIcon(CalendarPerspectiveType type)
            {
                var actionView = menu.FindItem(Resource.Id.calendarSettings);
                if (actionView == null) return;

                var layerDrawable = (Android.Graphics.Drawables.LayerDrawable)actionView.Icon;
                var bounds = layerDrawable.FindDrawableByLayerId(Resource.Id.calendarIcon).Bounds;
                var drawable = Context
                    .GetDrawableOrTransparent(
                        type == CalendarPerspectiveType.Daily ? Resource.Drawable.img_calendar_day_24dp :
                        type == CalendarPerspectiveType.MultipleDays ? Resource.Drawable.img_calendar_three_day_24dp :
                        Resource.Drawable.img_calendar_month_24dp);
                drawable.SetBounds(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);

                var theme = ((this.Activity as GarvivikActivityBase)?.GarvivikTheme.Current.Value ?? GarvivikApplication.Current.Theme.Current);
                var color = theme.NavigationBar.Foreground.ToAndroidColor();
                drawable.SetTint(color);
                layerDrawable.SetDrawableByLayerId(Resource.Id.calendarIcon, drawable);
                layerDrawable.InvalidateSelf();
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }
        #endregion

        public override void OnMainTabReselected()
        {
            GetPerspective(ViewModel.CurrentPerspectiveType.Value)?.OnMainTabReselected();
        }

        public override void OnMainAction()
        {
            GetPerspective(ViewModel.CurrentPerspectiveType.Value)?.OnMainAction();
        }

        public override void OnOutsiderTransition(OutsiderTransitToMainTab.TransitionOptions options)
        {
            // Only calendar transition options are forwarded; any other kind is ignored.
            if (options is not OutsiderTransitToMainTab.TransitionOptions.CalendarTransitionOptions calendarOptions) return;
            GetPerspective(ViewModel.CurrentPerspectiveType.Value)?.OnOutsiderTransition(calendarOptions);
        }

        public override void OnBottomSheetResult(IMainTabBottomSheetResult result)
        {
            GetPerspective(ViewModel.CurrentPerspectiveType.Value)?.OnBottomSheetResult(result);
        }

        #endregion

        /// <summary>
        /// Calls Cleanup on every child found by tag but leaves the fragments in the manager.
        /// </summary>
        private void CleanupAllChildren()
        {
            var fragments = GetChildFragments();
            foreach (var fragment in fragments)
            {
                fragment.Cleanup();
            }

        }
        /// <summary>
        /// When state is already saved, nothing is removed and NotifyReconstructed is not called.
        /// CommitNow removes synchronously, so later GetPerspective calls in the same flow find no
        /// children.
        /// </summary>
        private void RemoveAllChildren()
        {
            if (ChildFragmentManager.IsStateSaved)
            {
                Logger.Warn("カレンダーの子フラグメントの削除処理が onSaveInstanceState 後に呼ばれました。");
                return;
            }
            var transaction = ChildFragmentManager.BeginTransaction();
            var fragments = GetChildFragments();
            foreach (var fragment in fragments)
            {
                transaction.Remove(fragment);
            }
            transaction.CommitNow();

            ViewModel.NotifyReconstructed();
        }

        /// <summary>
        /// Looks up each enum value's tag and skips types with no child. Detached children are
        /// included because Detach keeps them in the manager.
        /// </summary>
        private IEnumerable<GarvivikFragmentBase> GetChildFragments()
            => Enum.GetValues(typeof(CalendarPerspectiveType)).Cast<CalendarPerspectiveType>()
                .Select(x => GetPerspective(x)).WhereNotNull()
                .Select(x => x.Fragment);

        #region IStampPlaceableFragment

        /// <summary>
        /// Does nothing when there is no current perspective or when its fragment cannot place
        /// stamps.
        /// </summary>
        void IStampPlaceableFragment.StartStampPlacing(GarvivikStamp stamp, CancellationToken token)
        {
            (GetPerspective(ViewModel.CurrentPerspectiveType.Value)?.Fragment as IStampPlaceableFragment)?.StartStampPlacing(stamp, token);
        }

        #endregion

        /// <summary>
        /// The contract every perspective child fulfils. Fragment is used in transactions, and
        /// ViewModel supplies DateForAnotherPerspective, CanShow and the object registered as the
        /// current child.
        /// </summary>
        public interface ICalendarPerspective
        {
            GarvivikFragmentBase Fragment { get; }
            ICalendarPerspectiveViewModel ViewModel { get; }


            void OnMainAction();
            void OnMainTabSelected();
            void OnMainTabDeselected();
            void OnMainTabReselected();
            void OnOutsiderTransition(OutsiderTransitToMainTab.TransitionOptions.CalendarTransitionOptions options);
            void OnBottomSheetResult(IMainTabBottomSheetResult result);
            void MoveTo(UserDate dateInterested);
        }

        /// <summary>
        /// Serialised with MessagePack keys 0 and 1; ContentKind is fixed and excluded. Null values
        /// make BeginPrefetch fall back to the clock's date and the view model's drawer default.
        /// </summary>
        public class Args : FragmentArgs<CalendarFragment>, IInitialContentFragmentArgs
        {
            [IgnoreMember] public MainTabContentKind ContentKind => MainTabContentKind.Calendar;
            [Key(0)] public UserDate? InitialDate { get; set; }
            [Key(1)] public bool? ShowDrawerOverride { get; set; }
        }

        /// <summary>
        /// An OK-only dialog whose title, text and button label are read from application resources
        /// when it is created.
        /// </summary>
        public class ThemeExpiredDialog : OkOnlyDialog
        {
            public static ThemeExpiredDialog Create()
                => Create<ThemeExpiredDialog, Result>(
                    Android.App.Application.Context.GetString(Resource.String.calendar_themeExpired_title),
                    Android.App.Application.Context.GetString(Resource.String.calendar_themeExpired_text),
                    Android.App.Application.Context.GetString(Resource.String.general_ok),
                    true);


            public class Result : AnonymousResult { }
        }
    }
}
