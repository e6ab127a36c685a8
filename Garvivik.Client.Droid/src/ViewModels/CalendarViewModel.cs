/*
 * Parent view model for the calendar screen. It saves which perspective is shown and whether the
 * drawer should open, using MessagePack state. RegisterCurrentChildAsync subscribes to the active
 * child perspective and mirrors its CurrentDate and CurrentMonth into this object; each date
 * change is forwarded to Calendar.ChangeViewport. ListenReconstuctionIfNeeded raises
 * RequireReconstruct after preparation whenever the theme changes or the calendar set reloads. The
 * view is expected to rebuild and then call NotifyReconstructed to clear the flag.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Infrastructures;
using JetBrains.Annotations;
using MessagePack;
using Garvivik.Shared;
using Nito.AsyncEx;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared.Disposables;
using Garvivik.Client.Themes;

namespace Garvivik.Client.Droid.ViewModels
{
    public class CalendarViewModel :
        MessagePackViewModelBase<CalendarViewModel.SerializableData>
    {
        /// <summary>
        /// Keys 0 and 1 identify fields in saved state, so renumbering them breaks restoring
        /// previously saved data. A null perspective means "use the user's preference".
        /// </summary>
        [MessagePackObject(false)]
        public class SerializableData
        {
            [Key(0)]
            public CalendarPerspectiveType? CurrentPerspectiveType { get; set; }

            [Key(1)]
            public bool ShouldShowDrawer { get; set; }
        }

        public ReactiveProperty<CalendarPerspectiveType> CurrentPerspectiveType { get; }

        public bool ShouldShowDrawer { get; private set; }

        /// <summary>
        /// Holds only the current child's subscriptions; it is cleared at each registration so an
        /// old child can no longer write into _currentDate.
        /// </summary>
        private readonly CompositeDisposable _childListener = new CompositeDisposable();
        /// <summary>
        /// A non-null Disposable marks that reconstruction listening has already started.
        /// </summary>
        private readonly SerialDisposable _reconstructionListener = new SerialDisposable();

        private readonly ReactiveProperty<bool> _requireReconstruct = new ReactiveProperty<bool>(initialValue: false);
        public IReadOnlyReactiveProperty<bool> RequireReconstruct => _requireReconstruct;

        private readonly ReactiveProperty<UserDate> _currentDate = new ReactiveProperty<UserDate>();
        public IReadOnlyReactiveProperty<UserDate> CurrentDate { get; }

        private readonly ReactiveProperty<UserMonth> _currentMonth = new ReactiveProperty<UserMonth>();
        public IReadOnlyReactiveProperty<UserMonth> CurrentMonth { get; }

        public CalendarViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            CurrentPerspectiveType = new ReactiveProperty<CalendarPerspectiveType>();

            Disposables.Add(_childListener);
            
            CurrentDate = _currentDate.Where(x => Calendar.FirstDate <= x && x <= Calendar.LastDate).ToReadOnlyReactiveProperty().AddTo(Disposables);

            // The StartWith value comes after the Where, so it bypasses the range check. It is the
            // month of today plus 14 days; for example, a date of 20 January gives 3 February, so
            // the initial month is February. It stays in place until a child reports a month.
            CurrentMonth = _currentMonth.Where(x => Calendar.FirstDate.ToMonth() <= x && x <= Calendar.LastDate.ToMonth()).StartWith(GarvivikApplication.Current.Clock.Now().UserDate.AddDays(14).ToMonth()).ToReadOnlyReactiveProperty().AddTo(Disposables);
#pragma warning disable RX1 // An exception occurs inside the subscription method. => ChangeViewportしか呼ばず、かつChangeViewportで適切なエラーハンドリングを行っている
            CurrentDate.Subscribe(x => GarvivikApplication.Current.Calendar.ChangeViewport(x)).AddTo(Disposables);
#pragma warning restore RX1 // An exception occurs inside the subscription method.
        }

        /// <summary>
        /// A fresh SerializableData has a null perspective, so PrepareCoreAsync falls back to
        /// GetInitialPerspectiveType, and ShouldShowDrawer starts false.
        /// </summary>
        public Task InitializeAsync()
        {
            return PrepareAsync(new SerializableData());
        }

        public void NotifyReconstructed()
        {
            _requireReconstruct.Value = false;
        }

        public void NotifyInitialViewShown()
        {
            // Clearing the flag here means a later save and restore will not reopen the drawer.
            ShouldShowDrawer = false;
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData()
            {
                CurrentPerspectiveType = CurrentPerspectiveType.Value,
                ShouldShowDrawer = ShouldShowDrawer
            };
        }

        protected override async Task PrepareCoreAsync(SerializableData data)
        {
            await ProfilerHelper.Run(() =>
            {
                // A restored value wins; only a missing one consults the preference.
                CurrentPerspectiveType.Value = data.CurrentPerspectiveType ?? GetInitialPerspectiveType();
                ShouldShowDrawer = data.ShouldShowDrawer;
            }, ProfilerSession).ConfigureAwait(false);
        }

        public bool GetIsTutorialShown(ViewsToShowHint view)
        {
            // HasFlag is true only when every bit of view is already recorded as shown.
            return GarvivikApplication.Current.PreferencesStorage.GetHintShownOnViews().HasFlag(view);
        }

        public void UpdateTutorialShown(ViewsToShowHint view)
        {
            GarvivikApplication.Current.PreferencesStorage.AddHintShownOnView(view);
        }

        public MonthlyCalendarType GetMonthlyCalendarType()
        {
            return GarvivikApplication.Current.UserContext.UserPreference.MonthlyCalendarType.Value;
        }

        public static CalendarPerspectiveType GetInitialPerspectiveType()
        {
            // Both month variants map to Monthly; the drawer difference is reported separately by
            // GetInitialShowDrawer. Any other preference value throws.
            return GarvivikApplication.Current.UserContext.UserPreference.InitialCalendarType.Value switch
            {
                InitialCalendarType.Month => CalendarPerspectiveType.Monthly,
                InitialCalendarType.MonthWithDrawer => CalendarPerspectiveType.Monthly,
                InitialCalendarType.Day => CalendarPerspectiveType.Daily,
                InitialCalendarType.Week => CalendarPerspectiveType.MultipleDays,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        public static bool GetInitialShowDrawer()
        {
            return GarvivikApplication.Current.UserContext.UserPreference.InitialCalendarType.Value == InitialCalendarType.MonthWithDrawer;
        }

        public async Task RegisterCurrentChildAsync([NotNull] ICalendarPerspectiveViewModel childViewModel, ICalendarPerspectiveViewModel previousViewModel, bool newlyCreated, IProfilerSession session)
        {
            // With a null session, every profiling block below is skipped and the logic still
            // runs.
            using var childSession = session?.CreateChildSession("RegisterCurrentChild", ProfilerCategory.Logics);
            _childListener.Clear();

            // Only a reused child that follows another perspective is moved to the previous
            // perspective's date. A newly created child, or one with no predecessor, keeps its own
            // date.
            if (previousViewModel != null && !newlyCreated)
            {
                await childViewModel.SetInitialDateAsync(previousViewModel.DateForAnotherPerspective);
            }

            using (childSession?.Profile("WaitForCalendarInitialized", ProfilerCategory.Logics))
            {
                // Subscriptions wait for calendar initialization. ConfigureAwait(false) means the
                // remaining code may continue off the original context.
                await GarvivikApplication.Current.Initialization.CalendarInitialized.ConfigureAwait(false);
            }

            using (childSession?.Profile("RunSubscription", ProfilerCategory.Logics))
            {
                // The subscriptions are made on the thread pool and not awaited, so this method
                // can return before the child's values start flowing in.
                Task.Run(() =>
                {
#pragma warning disable RX1 // An exception occurs inside the subscription method. => _currentDateがnullになることはない
                    childViewModel.CurrentDate.Subscribe(x => _currentDate.Value = x).AddTo(_childListener);
#pragma warning restore RX1 // An exception occurs inside the subscription method.
                    childViewModel.CurrentMonth.SubscribeWeak(x => _currentMonth.Value = x).AddTo(_childListener);
                }).Forget();
            }
        }

        public void ListenReconstuctionIfNeeded()
        {
            // Repeated calls are no-ops once a listener is installed.
            if (_reconstructionListener.Disposable != null)
                return;

            var themeChanged = new Subject<Unit>();
            // Theme callbacks are turned into a stream so they can be merged with calendar reload
            // events.
            var themeToken = GarvivikApplication.Current.Theme.RegisterListener(_ => themeChanged.OnNext(Unit.Default), false, true);

            // Nothing is forwarded until Prepared first becomes true. After that, every theme
            // change or calendar set reload sets RequireReconstruct.
            var calendarSetChanged =
                Prepared.FirstAsync(x => x)
                    .SelectMany(_ => themeChanged.Merge(GarvivikApplication.Current.Calendar.CalendarSetItems.Reloaded));

            var calendarSetChangedListener = calendarSetChanged.Subscribe(_ => _requireReconstruct.Value = true);
            
            // The theme registration and the subscription are released together when this listener
            // is disposed.
            _reconstructionListener.Disposable = StableCompositeDisposable.Create(themeToken, calendarSetChangedListener);
        }

        public Task ResetAllAsync()
        {
            return GarvivikApplication.Current.Calendar.ResetAllAsync();
        }

        public bool IsNewVersionAnnouncementVisited()
        {
            return new Miscellaneous().IsNewVersionAnnouncementVisited();
        }

        public void VisitNewVersionAnnouncement()
        {
            new Miscellaneous().VisitNewVersionAnnouncement();
        }
    }
}
