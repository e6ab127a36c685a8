/*
 * Builds a settings screen as a list of rows: section headers, navigation rows, switches and two
 * custom rows that preview how all-day and normal events are drawn. Tapping a row does one of
 * three things: it starts another activity, it toggles a preference through the view model, or it
 * opens one of the nested selection dialogs. Each dialog passes its own item array as Parameter
 * together with the chosen index. A result handler registered in the constructor turns that index
 * back into a value and saves it through the view model, and several handlers then reset the
 * shared calendar. The list stays empty until the view model reports Prepared, and the preview
 * rows get their own view holder, matched by the row type's hash code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Workers;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Nito.AsyncEx;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views
{
    [Android.App.Activity(
        Label = "@string/view_miscellaneous_settings",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)
    ]
    public partial class MiscellaneousSettingsActivity : ListViewActivityBase<MiscellaneousSettingsActivity.Args, MiscellaneousSettingsViewModel>
    {
        /// <summary>
        /// Single-choice dialog for the band size. The same _items array supplies both the labels
        /// and the Parameter returned in the result, so an index picked in the dialog maps back to
        /// the value at that position.
        /// </summary>
        public class CalendarBandSizeSelectionDialog : SingleChoiceItemsDialog<IReadOnlyList<CalendarBandSize>>
        {
            private static readonly CalendarBandSize[] _items = { CalendarBandSize.Small, CalendarBandSize.Medium, CalendarBandSize.Large, CalendarBandSize.ExtraLarge };

            /// <summary>
            /// Labels follow _items order, and the preselected index is where the current value
            /// sits in _items. For example, Medium preselects index 1.
            /// </summary>
            public static CalendarBandSizeSelectionDialog Create(Android.Content.Context context, CalendarBandSize selectedBandSize)
                => Create<CalendarBandSizeSelectionDialog, Result>(_items,
                    context.GetString(Resource.String.view_miscellaneous_settings_calendar_band_size),
                    cancelable: true,
                    _items.Select(x => x.ToName()).ToArray(),
                    Array.IndexOf(_items, selectedBandSize));

            /// <summary>
            /// Each dialog has its own empty Result type so that RegisterOnViewResult in the
            /// constructor can send each dialog's outcome to its own handler.
            /// </summary>
            public class Result : AnonymousResult { }
        }

        /// <summary>
        /// Same pattern as the band size dialog: for example, a current value of Horizontal
        /// preselects index 1, and choosing index 0 stores Vertical.
        /// </summary>
        public class MonthlyCalendarTypeSelectionDialog : SingleChoiceItemsDialog<IReadOnlyList<MonthlyCalendarType>>
        {
            private static readonly MonthlyCalendarType[] _items = { MonthlyCalendarType.Vertical, MonthlyCalendarType.Horizontal };

            public static MonthlyCalendarTypeSelectionDialog Create(Android.Content.Context context, MonthlyCalendarType selectedCalendarType)
                => Create<MonthlyCalendarTypeSelectionDialog, Result>(_items,
                    context.GetString(Resource.String.view_miscellaneous_settings_monthly_calendar_type),
                    cancelable: true,
                    _items.Select(x => x.ToName()).ToArray(),
                    Array.IndexOf(_items, selectedCalendarType));

            public class Result : AnonymousResult { }
        }

        /// <summary>
        /// _items lists Monday first, unlike the DayOfWeek enum where Sunday is zero. Indices are
        /// therefore positions in this array, not enum values: index 0 is Monday and index 6 is
        /// Sunday.
        /// </summary>
        public class HeadDayOfWeekSelectionDialog : SingleChoiceItemsDialog<IReadOnlyList<DayOfWeek>>
        {
            private static readonly DayOfWeek[] _items = { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };

            public static HeadDayOfWeekSelectionDialog Create(Android.Content.Context context, DayOfWeek selectedDayOfWeek)
                => Create<HeadDayOfWeekSelectionDialog, Result>(_items,
                    context.GetString(Resource.String.view_miscellaneous_settings_head_day_of_week),
                    cancelable: true,
                    _items.Select(x => x.ToName()).ToArray(),
                    Array.IndexOf(_items, selectedDayOfWeek));

            public class Result : AnonymousResult { }
        }

        /// <summary>
        /// Multiple-choice dialog for holidays. It also shows a description message, and it uses
        /// the same Monday-first order as the head day dialog.
        /// </summary>
        public class HolidayDayOfWeeksSelectionDialog : MultipleChoiceItemsDialog<IReadOnlyList<DayOfWeek>>
        {
            private static readonly DayOfWeek[] _items = { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };

            /// <summary>
            /// Preselection turns each day set in the DayOfWeeks flags into its position in _items.
            /// For example, Saturday and Sunday become indices {5, 6}.
            /// </summary>
            public static HolidayDayOfWeeksSelectionDialog Create(Android.Content.Context context, DayOfWeeks selectedDayOfWeeks)
                => Create<HolidayDayOfWeeksSelectionDialog, Result>(_items,
                    context.GetString(Resource.String.view_miscellaneous_settings_holiday_day_of_weeks),
                    cancelable: true,
                    context.GetString(Resource.String.view_miscellaneous_settings_holiday_day_of_weeks_description),
                    _items.Select(x => x.ToName()).ToArray(),
                    selectedDayOfWeeks.Enumerate().Select(x => Array.IndexOf(_items, x)).ToArray(),
                    null);

            public class Result : AnonymousResult { }
        }

        /// <summary>
        /// Two choices, Day and Month. The stored value is looked up in _items to preselect it, so
        /// Month preselects index 1.
        /// </summary>
        public class InitialCalendarTypeSelectionDialog : SingleChoiceItemsDialog<IReadOnlyList<InitialCalendarType>>
        {
            private static readonly InitialCalendarType[] _items = { InitialCalendarType.Day, InitialCalendarType.Month };

            public static InitialCalendarTypeSelectionDialog Create(Android.Content.Context context, InitialCalendarType selectedInitialCalendarType)
                => Create<InitialCalendarTypeSelectionDialog, Result>(_items,
                    context.GetString(Resource.String.view_miscellaneous_settings_initial_calendar_type),
                    cancelable: true,
                    _items.Select(x => x.ToName()).ToArray(),
                    Array.IndexOf(_items, selectedInitialCalendarType));

            public class Result : AnonymousResult { }
        }

        /// <summary>
        /// The parameter is a tuple of the items and the all-day flag, so one Result handler can
        /// tell whether the all-day or the normal appearance preference is being changed.
        /// </summary>
        public class EventAppearanceSelectionDialog : CalendarItemCellSingleChoiceItemsDialog<(IReadOnlyList<CalendarEventAppearance> items, bool isAllday)>
        {
            private static readonly CalendarEventAppearance[] _items = { CalendarEventAppearance.TextColored, CalendarEventAppearance.BackgroundColored };

            /// <summary>
            /// Each choice is drawn as a sample cell with the same example title and the theme's
            /// main colour, so the options differ only in appearance. The dialog title is picked by
            /// isAllday.
            /// </summary>
            public static CalendarItemCellSingleChoiceItemsDialog<(IReadOnlyList<CalendarEventAppearance> items, bool isAllday)> Create(Android.Content.Context context, CalendarEventAppearance selection, bool isAllday)
            {
                var theme = ThemeHelper.GetGarvivikTheme(context);
                return Create<EventAppearanceSelectionDialog, Result>(
                    (_items, isAllday),
                    context.GetString(isAllday ? Resource.String.view_miscellaneous_settings_event_appearance_allday : Resource.String.view_miscellaneous_settings_event_appearance_normal),
                    message: null,
                    cancelable: true,
                    _items.Select(x => new CalendarItemCellSingleChoiceItemsDialog.Item { Title = context.GetString(Resource.String.view_miscellaneous_settings_event_appearance_title_example), Appearance = x, Color = theme.MainColor }).ToArray(),
                    Array.IndexOf(_items, selection));
            }

            public class Result : AnonymousResult { }
        }

        /// <summary>
        /// Carries no extra data; it only ties the intent built from it to this activity.
        /// </summary>
        public class Args : ActivityArgs<MiscellaneousSettingsActivity>
        {
        }

        /// <summary>
        /// Request code that links the permission request in SwitchGoogleCalenderEnabled to the
        /// check in OnRequestPermissionsResult.
        /// </summary>
        private const int REQUEST_CALENDER = 10;

        protected override bool RequireApplicationStarted => false;

        protected override ToolbarType ToolbarType => ToolbarType.Close;

        /// <summary>
        /// Every result handler is registered here, at construction, so each one is in place before
        /// any dialog on this screen can be shown.
        /// </summary>
        public MiscellaneousSettingsActivity()
        {
            // When the activity is destroyed, the screen is marked as visited and the update
            // notification is forced to refresh. The subscription is tied to LifetimeCleanable.
            OnDestroyAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    ViewModel.SetVisited();
                    GarvivikApplication.Current.UpdateNotification.ForceNotify();
                })
                .AddTo(LifetimeCleanable);

            RegisterOnViewResult<CalendarBandSizeSelectionDialog.Result>(async x =>
            {
                // A cancelled dialog leaves the preference unchanged and skips the calendar reset.
                if (x.IsCanceled) return;
                await ViewModel.UpdateCalendarBandSizeAsync(x.Parameter[x.SelectedIndex]);
                // The reset is awaited only after the update has finished, so the calendar is
                // rebuilt from the newly saved band size.
                await GarvivikApplication.Current.Calendar.ResetAllAsync();
            });
            RegisterOnViewResult<MonthlyCalendarTypeSelectionDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;
                await ViewModel.UpdateMonthlyCalendarTypeAsync(x.Parameter[x.SelectedIndex]);
                await GarvivikApplication.Current.Calendar.ResetAllAsync();
            });
            RegisterOnViewResult<HeadDayOfWeekSelectionDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;
                await ViewModel.UpdateHeadDayOfWeekAsync(x.Parameter[x.SelectedIndex]);
                await GarvivikApplication.Current.Calendar.ResetAllAsync();
            });
            RegisterOnViewResult<HolidayDayOfWeeksSelectionDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;
                // Each selected index is mapped to its day, turned into a DayOfWeeks flag, and the
                // flags are OR-ed together starting from default. For example, indices {5, 6} give
                // Saturday|Sunday. Selecting nothing saves default.
                await ViewModel.UpdateHolidayDayOfWeeksAsync(x.SelectedIndices.Select(i => x.Parameter[i].ToDayOfWeeks()).Aggregate(default(DayOfWeeks), (a, b) => a | b));
                await GarvivikApplication.Current.Calendar.ResetAllAsync();
            });
            RegisterOnViewResult<InitialCalendarTypeSelectionDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;
                // Unlike the calendar display settings above, this one does not reset the
                // calendar.
                await ViewModel.UpdateInitialCalendarTypeAsync(x.Parameter[x.SelectedIndex]);
            });
            RegisterOnViewResult<PasscodeAppealDialog.Result>(x =>
            {
                // The appeal dialog shown by SwitchPasscode ends up here; when it is confirmed,
                // the user is sent to the plan guidance screen.
                if (x.IsCanceled) return;
                StartActivity(new PlanGuidanceActivity.Args().ToIntent(this));
            });
            RegisterOnViewResult<EventAppearanceSelectionDialog.Result>(async x =>
            {
                if (x.IsCanceled) return;
                // The isAllday flag carried in the tuple decides which of the two appearance
                // preferences is written.
                await ViewModel.UpdateCalendarEventAppearance(x.Parameter.isAllday, x.Parameter.items[x.SelectedIndex]);
            });
            // Whatever the item source screen returns, coming back from it resets the calendar
            // through the view model.
            RegisterOnViewResult<CalendarItemSourceSettingsActivity.Result>(async _ =>
                await ViewModel.ResetCalendarAsync());
        }

        /// <summary>
        /// The view type of the preview rows is their type's hash code, so this check must use the
        /// same expression as CalendarBandListViewItem.ViewType. Every other type goes to the base
        /// adapter.
        /// </summary>
        protected override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int typeHashCode)
        {
            if (typeHashCode != typeof(CalendarBandListViewItem).GetHashCode())
                return base.OnCreateViewHolder(parent, typeHashCode);
            else
                return new CalendarBandListViewItemViewHolder(this, ViewLifecycleOwner, parent);
        }

        protected override void SetupView(MiscellaneousSettingsViewModel viewModel)
        {
            base.SetupView(viewModel);

            // The three display switches are merged into one stream, so a change to any of them
            // queues a one-time widget update. The subscription is released with
            // SetupViewCleanable.
            Observable
                .Merge(
                    viewModel.ShowScheduleNameInStamp.Select(_ => Unit.Default),
                    viewModel.ShowCompleteTaskInCalendar.Select(_ => Unit.Default),
                    viewModel.ShowRokuyo.Select(_ => Unit.Default))
                .Subscribe(_ => WidgetUpdateWorker.OneTimeRequest(this, WidgetUpdateWorker.OneTimeRequestParameters.InAppDefault))
                .AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// Rows are produced lazily, in the order they appear on screen. Until the view model
        /// reports Prepared, nothing is produced and the list is empty.
        /// </summary>
        protected override IEnumerable<IListViewItem> GetItemsCore()
        {
            if (!ViewModel.Prepared.Value) yield break;

            yield return new ListViewItem.SectionHeader(GetString(Resource.String.view_miscellaneous_settings_section_calendar));
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_calendar_item_source), null, () => StartActivityForResult<CalendarItemSourceSettingsActivity>(new CalendarItemSourceSettingsActivity.Args()));
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_monthly_calendar_type), ViewModel.MonthlyCalendarTypeDescription, SelectMonthlyCalendarType);
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_head_day_of_week), ViewModel.HeadDayOfWeekDescription, SelectHeadDayOfWeek);
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_holiday_day_of_weeks), ViewModel.HolidayDayOfWeeksDescription, SelectHolidayDayOfWeeks);
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_schedule_default), GetString(Resource.String.view_miscellaneous_settings_schedule_default_description), () => StartActivity(new CalendarItemCreationDefaultsActivity.Args().ToIntent(this)));
            yield return new ListViewItem.Navigation(GetString(Resource.String.settings_remind_management), null, ManageScheduleTemplate);

            yield return new ListViewItem.SectionHeader(GetString(Resource.String.view_miscellaneous_settings_section_sync_calendar));
            // No header is yielded between this switch and the Rokuyo, task, stamp and band rows
            // below, so all of them appear under the sync section header.
            yield return new ListViewItem.Switch(GetString(Resource.String.view_miscellaneous_settings_enable_integrated_calender), ViewModel.IsGoogleCalendarEnabled, SwitchGoogleCalenderEnabled);

            yield return new ListViewItem.Switch(GetString(Resource.String.view_miscellaneous_settings_rokuyo), ViewModel.ShowRokuyo, SwitchRokuyo);
            yield return new ListViewItem.Switch(GetString(Resource.String.view_miscellaneous_settings_complete_task_in_calendar), ViewModel.ShowCompleteTaskInCalendar, SwitchCompleteTaskInCalendar);
            yield return new ListViewItem.Switch(GetString(Resource.String.view_miscellaneous_settings_show_schedule_name_in_stamp), ViewModel.ShowScheduleNameInStamp, SwitchScheduleNameInStamp);
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_calendar_band_size), ViewModel.CalendarBandSizeDescription, SelectCalendarBandSize);
            // The two preview rows differ only in label and in the appearance property they track;
            // both use the theme's main colour for the band.
            yield return new CalendarBandListViewItem(GetString(Resource.String.view_miscellaneous_settings_event_appearance_allday), GetString(Resource.String.view_miscellaneous_settings_event_appearance_title_example), ThemeHelper.GetGarvivikTheme(this).MainColor, ViewModel.AlldayEventAppearance, SelectAlldayEventAppearance);
            yield return new CalendarBandListViewItem(GetString(Resource.String.view_miscellaneous_settings_event_appearance_normal), GetString(Resource.String.view_miscellaneous_settings_event_appearance_title_example), ThemeHelper.GetGarvivikTheme(this).MainColor, ViewModel.NormalEventAppearance, SelectNormalEventAppearance);

            yield return new ListViewItem.SectionHeader(GetString(Resource.String.view_miscellaneous_settings_section_others2));

            yield return new ListViewItem.Navigation(GetString(Resource.String.settings_stamp_management), null, () => StartActivity(new StampManagementActivity.Args().ToIntent(this)));
            yield return new ListViewItem.Navigation(GetString(Resource.String.theme_title), null, ShowThemeManagement);
            yield return new ListViewItem.Switch(GetString(Resource.String.view_miscellaneous_settings_use_passcode), ViewModel.IsPasscodeEnabled, SwitchPasscode);
            // The biometrics switch is enabled only while the passcode is on and the device
            // reports that biometric authentication can succeed. The device check runs again each
            // time the passcode state changes.
            yield return new ListViewItem.Switch(GetString(Resource.String.view_miscellaneous_settings_use_biometric), ViewModel.UseBiometrics, SwitchUseBiometrics, enabled: ViewModel.IsPasscodeEnabled.Select(CanUseBiometricsToUnlock).ToReadOnlyReactiveProperty());
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_initial_calendar_type), ViewModel.InitialCalendarTypeDescription, SelectInitialCalendarType);
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_sticky_notification_bar), ViewModel.StickyNotificationBarStatus, ShowNotificationBarSettings);
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_reminder), null, ShowReminderSettings);
            yield return new ListViewItem.Navigation(GetString(Resource.String.view_miscellaneous_settings_about), null, ShowAbout) { HasDivider = true };
        }

        /// <summary>
        /// Returns a completed task at once. Enabling or disabling runs in the background when
        /// permission is already granted or when turning the sync off. Without permission, it only
        /// requests the permissions, and enabling continues in OnRequestPermissionsResult.
        /// </summary>
        private Task SwitchGoogleCalenderEnabled(bool toEnable)
        {
            var calendarService = PlatformGarvivikApplication.Current.CalendarProviderCalendarService;
            if (toEnable)
            {
                if (calendarService.IsAuthorized)
                {
                    Task.Run(async () =>
                    {
                        // The view model preference is awaited before the service is switched on,
                        // and the same order is used when disabling and in the permission
                        // callback.
                        await ViewModel.SwitchIsGoogleCalenderEnabledAsync(true);
                        calendarService.SetEnabled(true, true);
                    }).Forget();
                }
                else
                {
                    // Asks for every permission the calendar service lists as required, using the
                    // ids of those permissions.
                    RequestPermissions(PlatformGarvivikApplication.Current.CalendarProviderCalendarService.RequiredPermissions.Select(x => x.Id).ToArray(), REQUEST_CALENDER);
                }
            }
            else
            {
                Task.Run(async () =>
                {
                    await ViewModel.SwitchIsGoogleCalenderEnabledAsync(false);
                    calendarService.SetEnabled(false, true);
                }).Forget();
            }

            return Task.CompletedTask;
        }

        private async Task SwitchRokuyo(bool toShow)
        {
            await ViewModel.SwitchRokuyoAsync(toShow);
        }

        /// <summary>
        /// Returns true once the view model update has completed; this handler has no path that
        /// returns false.
        /// </summary>
        private async Task<bool> SwitchCompleteTaskInCalendar(bool toShow)
        {
            await ViewModel.SwitchCompleteTaskInCalendarAsync(toShow);
            return true;
        }

        private async Task<bool> SwitchScheduleNameInStamp(bool toShow)
        {
            await ViewModel.SwitchScheduleNameInStampAsync(toShow);
            return true;
        }

        /// <summary>
        /// Enabling does not write the preference here. It either opens the passcode screen in
        /// Enable mode, or, when the feature is unavailable, shows the appeal dialog and returns
        /// false. Disabling writes the preference directly and returns true.
        /// </summary>
        private async Task<bool> SwitchPasscode(bool toShow)
        {
            if (toShow)
            {
                if (ViewModel.IsPasscodeFeatureAvailable)
                {
                    StartActivity(new PasscodeActivity.Args { Mode = Garvivik.Client.Logics.Domains.PasscodeInput.InputMode.Enable }.ToIntent(this));
                    return true;
                }
                else
                {
                    // The appeal dialog's outcome is handled by the PasscodeAppealDialog handler
                    // registered in the constructor.
                    await PasscodeAppealDialog.Create(this).ShowAsync(this);
                    return false;
                }
            }
            else
            {
                await ViewModel.SwitchPasscodeEnableAsync(false);
                return true;
            }
        }

        private async Task<bool> SwitchUseBiometrics(bool isEnabled)
        {
            // The switch state is mapped to the two lock statuses: true becomes Enabled and false
            // becomes Disabled.
            await ViewModel.UpdateBiometricLockStatus(isEnabled ? BiometricLockStatus.Enabled : BiometricLockStatus.Disabled);
            return true;
        }

        /// <summary>
        /// Current values are read from the application's user context rather than from the view
        /// model. Band size comes from the client preference, while the other selectors read the
        /// user preference.
        /// </summary>
        private Task SelectCalendarBandSize() => CalendarBandSizeSelectionDialog.Create(this, GarvivikApplication.Current.UserContext.UserClientPreference.CalendarBandSize.Value).ShowAsync(this);

        /// <summary>
        /// Both appearance selectors open the same dialog; only the preference they read and the
        /// isAllday flag differ, and that flag later picks which preference the result updates.
        /// </summary>
        private Task SelectAlldayEventAppearance() => EventAppearanceSelectionDialog.Create(this, GarvivikApplication.Current.UserContext.UserPreference.AlldayEventAppearance.Value, true).ShowAsync(this);

        private Task SelectNormalEventAppearance() => EventAppearanceSelectionDialog.Create(this, GarvivikApplication.Current.UserContext.UserPreference.NormalEventAppearance.Value, false).ShowAsync(this);

        private Task SelectMonthlyCalendarType()
        {
            // This analytics event is sent each time the selector is opened, whether or not a new
            // value is chosen.
            GarvivikApplication.Current.AnalyticsTracker
                .TrackEvent(new SettingsMonthlyCalendarType());
            return MonthlyCalendarTypeSelectionDialog.Create(this, GarvivikApplication.Current.UserContext.UserPreference.MonthlyCalendarType.Value).ShowAsync(this);
        }

        private Task SelectHeadDayOfWeek()
        {
            GarvivikApplication.Current.AnalyticsTracker
                .TrackEvent(new SettingsHeadDayOfWeek());
            // The stored head day is converted with ToDayOfWeek before it is looked up in the
            // dialog's Monday-first array.
            return HeadDayOfWeekSelectionDialog.Create(this, GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek()).ShowAsync(this);
        }

        /// <summary>
        /// The holiday selector passes the whole stored DayOfWeeks flag set, which the dialog turns
        /// into one preselected index per holiday.
        /// </summary>
        private Task SelectHolidayDayOfWeeks() => HolidayDayOfWeeksSelectionDialog.Create(this, GarvivikApplication.Current.UserContext.UserPreference.HolidayDayOfWeeks.Value).ShowAsync(this);

        private void ShowThemeManagement()
            => StartActivity(new ThemeManagementActivity.Args().ToIntent(this));

        private void ManageScheduleTemplate()
                => StartActivity(new ScheduleTemplateManagementActivity.Args().ToIntent(this));

        private void ShowReminderSettings()
            => StartActivity(new ReminderSettingsActivity.Args().ToIntent(this));

        private void ShowAbout()
            => StartActivity(new AboutActivity.Args().ToIntent(this));

        private Task SelectInitialCalendarType() => InitialCalendarTypeSelectionDialog.Create(this, GarvivikApplication.Current.UserContext.UserPreference.InitialCalendarType.Value).ShowAsync(this);

        private void ShowNotificationBarSettings()
            => StartActivity(new StickyNotificationBarSettingsActivity.Args().ToIntent(this));

        /// <summary>
        /// Only the calendar request code is handled. If any permission is denied, nothing is
        /// enabled. Otherwise the same background enabling runs as on the already-authorized path.
        /// </summary>
        protected override void OnRequestPermissionsResult(int requestCode, IReadOnlyDictionary<AndroidPermission, AndroidPermissionState> deniedPermissions)
        {
            if (requestCode == REQUEST_CALENDER)
            {
                if (deniedPermissions.Any()) return;

                Task.Run(async () =>
                {
                    await ViewModel.SwitchIsGoogleCalenderEnabledAsync(true);
                    PlatformGarvivikApplication.Current.CalendarProviderCalendarService.SetEnabled(true, true);
                }).Forget();
            }
        }

        protected override void InitializeViewModel(MiscellaneousSettingsViewModel viewModel, Args args)
        {
            // Initialization is started without being awaited; the list stays empty until it sets
            // Prepared.
            viewModel.InitializeAsync().Forget();
        }

        protected override MiscellaneousSettingsViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new MiscellaneousSettingsViewModel(lifecycle);
        }

        /// <summary>
        /// Both conditions must hold: the device reports biometric success and the passcode is
        /// enabled. A device without usable biometrics keeps the row disabled even when the
        /// passcode is on.
        /// </summary>
        private bool CanUseBiometricsToUnlock(bool isPasscodeEnabled)
        {
            var biometricManager = AndroidX.Biometric.BiometricManager.From(this);
            return biometricManager.CanAuthenticate() == AndroidX.Biometric.BiometricManager.BiometricSuccess
                && isPasscodeEnabled;
        }

        private partial class CalendarBandListViewItem : IListViewItem
        {
            /// <summary>
            /// May be null, in which case OnClick returns a completed task.
            /// </summary>
            private readonly Func<Task> _onClick;

            bool IListViewItem.IsClickable => true;
            bool IListViewItem.HasDivider => false;
            /// <summary>
            /// Must match the hash code check in OnCreateViewHolder, or these rows would be built
            /// by the base adapter.
            /// </summary>
            int IListViewItem.ViewType => typeof(CalendarBandListViewItem).GetHashCode();
            /// <summary>
            /// Each row gets its own constant properties, so a preview row is always visible and
            /// always enabled.
            /// </summary>
            IReadOnlyReactiveProperty<bool> IListViewItem.IsVisible { get; } = new ReactiveProperty<bool>(true);
            IReadOnlyReactiveProperty<bool> IListViewItem.Enabled { get; } = new ReactiveProperty<bool>(true);

            public CalendarBandListViewItem(string title, string description, Shared.Media.Color bandColor, IReadOnlyReactiveProperty<CalendarEventAppearance> bandAppearance, Func<Task> onClick)
            {
                Title = title;
                Description = description;
                BandColor = bandColor;
                BandAppearance = bandAppearance;
                _onClick = onClick;
            }

            public string Title { get; }
            public string Description { get; }
            public Shared.Media.Color BandColor { get; }
            public IReadOnlyReactiveProperty<CalendarEventAppearance> BandAppearance { get; }

            /// <summary>
            /// A missing click handler becomes a completed task, so callers can always await the
            /// result.
            /// </summary>
            public Task OnClick() => _onClick?.Invoke() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Binds a preview row: it shows the label, and the sample cell shows the example title,
        /// colour and current appearance, kept up to date while the row stays bound.
        /// </summary>
        private class CalendarBandListViewItemViewHolder : ListViewItemViewHolder<View, CalendarBandListViewItem>
        {
            private readonly MiscellaneousSettingsViewModel _viewModel;
            /// <summary>
            /// Assigning a new subscription disposes the previous one, so rebinding a recycled
            /// holder drops the old row's appearance subscription.
            /// </summary>
            private readonly SerialDisposable _onContentChanged = new SerialDisposable();

            public CalendarBandListViewItemViewHolder(MiscellaneousSettingsActivity activity, ILifecycleOwner owner, ViewGroup parent)
                : base(
                    owner,
                    LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_miscellaneous_settings_calendar_band, parent, false))
            {
                _viewModel = activity.ViewModel;

                // Clicks are sent to the activity's item click handler with the holder's adapter
                // position, so the current row at that position is used, not the one captured at
                // construction.
                ItemView.ClickAsViewAction(activity, () => activity.OnItemClick(AdapterPosition), ExecutingViewState.KeepCurrent);

                var bandCell = ItemView.FindById<CalendarItemCell>(Resource.Id.bandCell);
                // The preview is always laid out at the default (Large) band size, whatever size the user has
                // chosen.
                bandCell.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(
                    Android.Views.ViewGroup.LayoutParams.WrapContent,
                    CalendarItemCell.GetAlldayBandHeight(CalendarBandSize.Large));
                bandCell.Size = CalendarBandSize.Large;
                bandCell.IsSingleLine = true;
            }

            protected override void Bind(CalendarBandListViewItem item, ViewStates iconVisibility)
            {
                // The views are looked up again on every bind rather than stored in fields.
                var titleTextView = ItemView.FindById<TextView>(Resource.Id.titleTextView);
                var bandCell = ItemView.FindById<CalendarItemCell>(Resource.Id.bandCell);

                titleTextView.Text = item.Title;
                bandCell.Title = item.Description;
                bandCell.Color = item.BandColor;
                bandCell.Appearance = item.BandAppearance.Value;
                // Update is posted to the view's message queue, so it runs after the current
                // message finishes, once the new title, colour and appearance have all been set.
                bandCell.Post(() => bandCell.Update());

                // The current value is skipped because it was applied just above. Later appearance
                // changes redraw the cell until the Prepared property next changes, which ends the
                // subscription.
                _onContentChanged.Disposable = item.BandAppearance.SkipLatestValueOnSubscribe().TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                    .SubscribeWeakWithLogging(x =>
                    {
                        bandCell.Appearance = x;
                        bandCell.Update();
                    });
            }

            public override void Cleanup()
            {
                base.Cleanup();
                // After Dispose, the SerialDisposable immediately disposes any subscription later
                // assigned to it, so a bind that arrives after cleanup does not leave a live
                // subscription behind.
                _onContentChanged.Dispose();
            }
        }
    }
}
