/*
 * Applies changes to user settings. Each update opens a transactional repository, writes one value
 * with the current client time, commits, and then refreshes the matching cached preference in the
 * user context. Most settings are keyed by UserId and refresh UserPreference. Show OS calendar
 * refreshes UserAppPreference instead. Calendar band size and biometric lock are keyed by
 * UserClientId and refresh UserClientPreference. SettingsVisited stores the current version string
 * under LastSettingsVisitedAppVersion.
 */
using System;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class Settings : ProcedureBase
    {
        public void SettingsVisited()
        {
            // The version is stored as VersionString so that a later read can compare it with the
            // running version.
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.LastSettingsVisitedAppVersion,
                GarvivikApplication.Current.Version.VersionString);
        }

        public void UpdateMonthlyCalendarType(MonthlyCalendarType calendarType)
        {
            // Refresh runs only after the using block has committed and closed the repository, so
            // the cached preference is reloaded after the write. The other update methods keep the
            // same order.
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateMonthlyCalendarType(UserId, calendarType,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        public void UpdateHeadDayOfWeek(DayOfWeek headDayOfWeek)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateHeadDayOfWeek(UserId, headDayOfWeek,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        /// <summary>
        /// All holiday weekdays are written together as one DayOfWeeks value.
        /// </summary>
        public void UpdateHolidayDayOfWeeks(DayOfWeeks holidays)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateHolidayDayOfWeeks(UserId, holidays,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        /// <summary>
        /// This refreshes UserAppPreference rather than UserPreference, because this setting lives
        /// there.
        /// </summary>
        public void UpdateShowOSCalendar(bool showOSCalendar)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateShowOSCalendar(UserId, showOSCalendar,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserAppPreference.Refresh();
        }

        public void UpdateShowRokuyo(bool showRokuyo)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateShowRokuyo(UserId, showRokuyo,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        public void UpdateStampScheduleShowType(StampScheduleShowType type)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateStampScheduleShowType(UserId, type,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        public void UpdateCompletedTasksVisibility(bool visibility)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                // The current value is read inside the same transaction, and only the Finished bit
                // changes. For example, a stored value with Finished set keeps all its other bits
                // when visibility is false, and loses only Finished.
                var baseTasksVisibility = settingsRepository.GetUserPreferenceData(UserId).TasksVisibility;
                var newTasksVisibility = (TasksVisibility) (visibility
                    ? baseTasksVisibility | TasksVisibility.Finished
                    : baseTasksVisibility & ~TasksVisibility.Finished);
                settingsRepository.UpdateTasksVisibility(UserId, newTasksVisibility,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        public void UpdateInitialCalendarType(InitialCalendarType type)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateInitialCalendarType(UserId, type,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserPreference.Refresh();
        }

        /// <summary>
        /// This is keyed by UserClientId instead of UserId, and the refresh is given that same id.
        /// </summary>
        public void UpdateCalendarBandSize(CalendarBandSize size)
        {
            using (var settingsRepository = DbRepositories.SettingsWithTransaction())
            {
                settingsRepository.UpdateCalendarBandSize(GarvivikApplication.Current.UserContext.UserClientId, size,
                    GarvivikApplication.Current.Clock.Now().ClientDateTime);
                settingsRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserClientPreference
                .Refresh(GarvivikApplication.Current.UserContext.UserClientId);
        }

        public void UpdateBiometricLockStatus(BiometricLockStatus status)
        {
            // The timestamp is taken before the transaction opens and is used as the record's
            // ClientUpdatedAt.
            var updatedAt = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var passcodeRepository = DbRepositories.PasscodeWithTransaction())
            {
                // The whole passcode record is loaded, two fields are changed, and the full record
                // is written back before the commit.
                var data = passcodeRepository.GetById(GarvivikApplication.Current.UserContext.UserClientId);
                data.BiometricLockStatus = status;
                data.ClientUpdatedAt = updatedAt;
                passcodeRepository.Update(data);
                passcodeRepository.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserClientPreference
                .Refresh(GarvivikApplication.Current.UserContext.UserClientId);
        }
    }
}
