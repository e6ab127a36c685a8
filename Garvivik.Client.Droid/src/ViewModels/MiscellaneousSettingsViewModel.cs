/*
 * Backs a settings screen: it mirrors user, app and client preference streams into read-only
 * reactive properties for display, and sends edits back to a settings model on pool threads.
 * InitializeAsync reaches PrepareCoreAsync through the base PrepareAsync. PrepareCoreAsync
 * subscribes to each preference, maps it to a display string or flag, and keeps every subscription
 * in one set that replaces the previous one. The update methods do not write the mirrored
 * properties, except that the OS calendar toggle refreshes the authorization flag. Those
 * properties change only when the subscribed streams emit. The serialized state is Unit, so
 * re-preparing rebuilds everything from the live preferences.
 */
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

#nullable enable

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// The Unit type argument means the view model carries no state of its own between sessions.
    /// </summary>
    public class MiscellaneousSettingsViewModel : MessagePackViewModelBase<Unit>
    {
        /// <summary>
        /// This single Settings instance takes most writes; passcode disabling, band design and
        /// calendar reset go through other objects.
        /// </summary>
        private readonly Settings _model = new Settings();
        /// <summary>
        /// Holds the platform calendar authorization as last read. It is combined with
        /// ShowOSCalendar, so the displayed OS calendar flag is true only when the preference is on
        /// and access is authorized.
        /// </summary>
        private readonly ReactiveProperty<bool> _isOSCalendarAuthorized = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<string> _monthlyCalendarTypeDescription = new ReactiveProperty<string>();
        private readonly ReactiveProperty<string> _headDayOfWeekDescription = new ReactiveProperty<string>();
        private readonly ReactiveProperty<string> _holidayDayOfWeeksDescription = new ReactiveProperty<string>();
        private readonly ReactiveProperty<bool> _isGoogleCalendarEnabled = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> _showRokuyo = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> _showCompleteTaskInCalendar = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> _showScheduleNameInStamp = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<string> _calendarBandSizeDescription = new ReactiveProperty<string>();
        private readonly ReactiveProperty<CalendarEventAppearance> _alldayEventAppearance = new ReactiveProperty<CalendarEventAppearance>();
        private readonly ReactiveProperty<CalendarEventAppearance> _normalEventAppearance = new ReactiveProperty<CalendarEventAppearance>();
        private readonly ReactiveProperty<bool> _isPasscodeEnabled = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<string> _initialCalendarTypeDescription = new ReactiveProperty<string>();
        /// <summary>
        /// Assigning a new Disposable to this disposes the one it held, so each prepare replaces
        /// the earlier subscriptions instead of adding to them.
        /// </summary>
        private readonly SerialDisposable _listeners;
        /// <summary>
        /// Written only at the end of PrepareCoreAsync and never subscribed, so it is a snapshot
        /// taken at prepare time.
        /// </summary>
        private readonly ReactiveProperty<bool> _stickyNotificationBarVisibility = new ReactiveProperty<bool>();
        private readonly ReactiveProperty<bool> _useBiometrics = new ReactiveProperty<bool>();

        /// <summary>
        /// Cleared on every prepare; nothing in this class sets it to true.
        /// </summary>
        public bool NeedNewMark { get; private set; }

        public IReadOnlyReactiveProperty<string> MonthlyCalendarTypeDescription => _monthlyCalendarTypeDescription;

        public IReadOnlyReactiveProperty<string> HeadDayOfWeekDescription => _headDayOfWeekDescription;

        public IReadOnlyReactiveProperty<string> HolidayDayOfWeeksDescription => _holidayDayOfWeeksDescription;

        /// <summary>
        /// Created once in the constructor from the sticky bar flag, so it outlives every
        /// re-prepare.
        /// </summary>
        public IReadOnlyReactiveProperty<string> StickyNotificationBarStatus { get; }

        public IReadOnlyReactiveProperty<bool> IsGoogleCalendarEnabled => _isGoogleCalendarEnabled;

        public IReadOnlyReactiveProperty<bool> ShowRokuyo => _showRokuyo;

        public IReadOnlyReactiveProperty<bool> ShowCompleteTaskInCalendar => _showCompleteTaskInCalendar;

        public IReadOnlyReactiveProperty<bool> ShowScheduleNameInStamp => _showScheduleNameInStamp;

        public IReadOnlyReactiveProperty<string> CalendarBandSizeDescription => _calendarBandSizeDescription;

        public IReadOnlyReactiveProperty<CalendarEventAppearance> AlldayEventAppearance => _alldayEventAppearance;

        public IReadOnlyReactiveProperty<CalendarEventAppearance> NormalEventAppearance => _normalEventAppearance;

        public IReadOnlyReactiveProperty<bool> IsPasscodeEnabled => _isPasscodeEnabled;

        public IReadOnlyReactiveProperty<string> InitialCalendarTypeDescription => _initialCalendarTypeDescription;

        public IReadOnlyReactiveProperty<bool> UseBiometrics => _useBiometrics;

        /// <summary>
        /// 用户是否具备有设定密码的功能
        /// </summary>
        public bool IsPasscodeFeatureAvailable { get; private set; }

        public MiscellaneousSettingsViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // Adding it to Disposables ties the current subscription set to the view model's
            // lifetime.
            this._listeners = new SerialDisposable().AddTo(Disposables);

            // DefaultIfEmpty supplies false if the source completes without a value. true selects
            // the sticky bar setting title and false selects its missed variant.
            StickyNotificationBarStatus = _stickyNotificationBarVisibility
                .DefaultIfEmpty()
                .Select(x => GetResourceString(x ? Resource.String.miscellaneous_settings_title_sticky_notification_bar_setting : Resource.String.miscellaneous_settings_title_sticky_notification_bar_setting_missed))
                .ToReadOnlyReactiveProperty();
        }

        /// <summary>
        /// Nothing needs persisting, so the state handed back to PrepareCoreAsync is always
        /// Unit.Default.
        /// </summary>
        protected override Unit GetSerializableData() => Unit.Default;

        /// <summary>
        /// 初始化加载
        /// </summary>
        public Task InitializeAsync() => PrepareAsync(Unit.Default);

        /// <summary>
        /// Runs synchronously and returns a completed task. Calling it again is allowed, because
        /// the new subscriptions replace the old ones in _listeners.
        /// </summary>
        protected override Task PrepareCoreAsync(Unit state)
        {
            NeedNewMark = false;

            // The three preference objects are read once here; the subscriptions below stay bound
            // to these instances until the next prepare.
            var userContext = GarvivikApplication.Current.UserContext;
            var userPreference = userContext.UserPreference;
            var appPreference = userContext.UserAppPreference;
            var clientPreference = userContext.UserClientPreference;

            // Set before the CombineLatest below is subscribed, so the combination has an
            // authorization value to pair with ShowOSCalendar.
            _isOSCalendarAuthorized.Value = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.IsAuthorized;

            // Subscriptions collect here and are handed over only after all of them exist. Some
            // mappings keep only part of a value: the completed-task flag tests only the Finished
            // bit of TasksVisibility, the stamp flag is true only for StampAndSchedule, and the
            // biometric flag is true only for Enabled.
            var listeners = new CompositeDisposable();

            // 月カレンダーの種類(設定値)
            userPreference.MonthlyCalendarType
                            .Select(x => x.ToName())
                            .SubscribeWeakOnOriginalThread(x => _monthlyCalendarTypeDescription.Value = x)
                            .AddTo(listeners);

            // 曜日1列目に表示する曜日(設定値)
            userPreference.HeadDayOfWeek
                            .Select(x => x.ToDayOfWeek().ToName())
                            .SubscribeWeakOnOriginalThread(x => _headDayOfWeekDescription.Value = x)
                            .AddTo(listeners);

            // 週末の設定
            userPreference.HolidayDayOfWeeks
                            .Select(x =>
                            {
                                // An empty set shows a resource string instead of an empty join.
                                if (x == DayOfWeeks.None)
                                    return GetResourceString(Resource.String.miscellaneous_settings_title_holidays_none);

                                // Otherwise the set is listed through Enumerate with
                                // DayOfWeek.Monday, and short names are joined with a comma and
                                // space; two set days give "A, B".
                                return string.Join(", ", x.Enumerate(DayOfWeek.Monday).Select(y => y.ToShortName()));
                            })
                            .SubscribeWeakOnOriginalThread(x => _holidayDayOfWeeksDescription.Value = x)
                            .AddTo(listeners);

            // OSカレンダー利用
            appPreference.ShowOSCalendar
                            .CombineLatest(_isOSCalendarAuthorized, (x, y) => x && y)
                            .SubscribeWeakOnOriginalThread(x => _isGoogleCalendarEnabled.Value = x)
                            .AddTo(listeners);

            // 六曜表示
            userPreference.ShowRokuyo
                            .SubscribeWeakOnOriginalThread(x => _showRokuyo.Value = x)
                            .AddTo(listeners);

            // タスクの完了済の表示
            userPreference.TasksVisibility
                            .Select(x => x.HasFlag(TasksVisibility.Finished))
                            .SubscribeWeakOnOriginalThread(x => _showCompleteTaskInCalendar.Value = x)
                            .AddTo(listeners);

            // スタンプに予定名を表示
            userPreference.StampScheduleShowType
                            .Select(x => x == StampScheduleShowType.StampAndSchedule)
                            .SubscribeWeakOnOriginalThread(x => _showScheduleNameInStamp.Value = x)
                            .AddTo(listeners);

            // 帯の高さ
            clientPreference.CalendarBandSize
                            .Select(x => x.ToName())
                            .SubscribeWeakOnOriginalThread(x => _calendarBandSizeDescription.Value = x)
                            .AddTo(listeners);

            // 終日・期間有の予定の帯表示
            userPreference.AlldayEventAppearance
                            .SubscribeWeakOnOriginalThread(x => _alldayEventAppearance.Value = x)
                            .AddTo(listeners);

            // 終日・期間無の予定の帯表示
            userPreference.NormalEventAppearance
                            .SubscribeWeakOnOriginalThread(x => _normalEventAppearance.Value = x)
                            .AddTo(listeners);

            // パスコードロックの利用
            userContext.IsPasscodeEnabled
                            .SubscribeWeakOnOriginalThread(x => _isPasscodeEnabled.Value = x)
                            .AddTo(listeners);

            // 表示カレンダー
            userPreference.InitialCalendarType
                            .Select(x => x.ToName())
                            .SubscribeWeakOnOriginalThread(x => _initialCalendarTypeDescription.Value = x)
                            .AddTo(listeners);

            // 生体認証のロック
            clientPreference.BiometricLockStatus
                            .Select(x => x == BiometricLockStatus.Enabled)
                            .SubscribeWeakOnOriginalThread(x => _useBiometrics.Value = x)
                            .AddTo(listeners);

            // Disposes the previous CompositeDisposable, if there was one, and keeps this one.
            _listeners.Disposable = listeners;

            // Changes to the sticky bar after this point are not shown until the next prepare.
            _stickyNotificationBarVisibility.Value = StickyNotificationBar.Instance.GetVisibility();
            // Reads the current plan's Value once, so a plan change is picked up only when the
            // screen is prepared again.
            IsPasscodeFeatureAvailable = userContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.PasscodeLock);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Passes through to the model without a background thread, unlike the update methods.
        /// </summary>
        public void SetVisited() => _model.SettingsVisited();

        /// <summary>
        /// The model update and the authorization refresh run in that order on a pool thread.
        /// Turning the preference on while access is not authorized therefore still leaves
        /// IsGoogleCalendarEnabled false.
        /// </summary>
        public Task SwitchIsGoogleCalenderEnabledAsync(bool isEnabled)
        {
            return Task.Run(() =>
            {
                 _model.UpdateShowOSCalendar(isEnabled);
                // Re-reading authorization after the update re-triggers the CombineLatest, so the
                // displayed flag follows any change in permission.
                _isOSCalendarAuthorized.Value = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.IsAuthorized;
            });
        }

        public Task SwitchRokuyoAsync(bool isShow)
        {
            return Task.Run(() =>
            {
                _model.UpdateShowRokuyo(isShow);
            });
        }

        public Task SwitchCompleteTaskInCalendarAsync(bool isShow)
        {
            return Task.Run(() =>
            {
                _model.UpdateCompletedTasksVisibility(isShow);
            });
        }

        public Task SwitchScheduleNameInStampAsync(bool isShow)
        {
            return Task.Run(() =>
            {
                // This mapping is the inverse of the one in PrepareCoreAsync, so true is read back
                // as true and false as false.
                _model.UpdateStampScheduleShowType(isShow ? StampScheduleShowType.StampAndSchedule : StampScheduleShowType.StampOnly);
            });
        }

        public Task SwitchPasscodeEnableAsync(bool enable)
        {
            return Task.Run(() =>
            {
                // Only disabling is handled here; a true value returns at once and changes
                // nothing.
                if (enable)
                    return;

                // A new Passcode instance is created for each call.
                new Passcode().DisablePasscode();
            });
        }

        /// <summary>
        /// Like the other update methods, this runs the model call on a pool thread, and any
        /// exception surfaces through the returned task.
        /// </summary>
        public Task UpdateCalendarBandSizeAsync(CalendarBandSize bandSize)
        {
            return Task.Run(() =>
            {
                _model.UpdateCalendarBandSize(bandSize);
            });
        }

        public Task UpdateMonthlyCalendarTypeAsync(MonthlyCalendarType calendarType)
        {
            return Task.Run(() =>
            {
                _model.UpdateMonthlyCalendarType(calendarType);
            });
        }

        public Task UpdateHeadDayOfWeekAsync(DayOfWeek dayOfWeek)
        {
            return Task.Run(() =>
            {
                _model.UpdateHeadDayOfWeek(dayOfWeek);
            });
        }

        public Task UpdateHolidayDayOfWeeksAsync(DayOfWeeks dayOfWeeks)
        {
            return Task.Run(() =>
            {
                _model.UpdateHolidayDayOfWeeks(dayOfWeeks);
            });
        }

        public Task UpdateInitialCalendarTypeAsync(InitialCalendarType initialCalendarType)
        {
            return Task.Run(() =>
            {
                _model.UpdateInitialCalendarType(initialCalendarType);
            });
        }

        /// <summary>
        /// Writes through CalendarBandDesignSelection instead of _model, passing isAllday along
        /// with the appearance. The displayed appearances change only if the subscribed preferences
        /// emit.
        /// </summary>
        public Task UpdateCalendarEventAppearance(bool isAllday, CalendarEventAppearance appearance)
        {
            return Task.Run(() =>
            {
                new CalendarBandDesignSelection().Update(isAllday, appearance);
            });
        }

        /// <summary>
        /// Returns the calendar's own task directly, without wrapping it in Task.Run.
        /// </summary>
        public Task ResetCalendarAsync() => GarvivikApplication.Current.Calendar.ResetAllAsync();

        /// <summary>
        /// Any status other than Enabled is shown as false by the UseBiometrics mapping.
        /// </summary>
        public Task UpdateBiometricLockStatus(BiometricLockStatus status)
        {
            return Task.Run(() =>
            {
                _model.UpdateBiometricLockStatus(status);
            });
        }
    }
}
