/*
 * Loads one user's preference data and updates single settings one at a time, each update stamped
 * with the caller's current time.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface ISettingsRepository : IDbRepository, IDisposable
    {
        [NotNull]
        UserPreferenceData GetUserPreferenceData(UserId userId);

        void UpdateMonthlyCalendarType(UserId userId, MonthlyCalendarType calendarType, JstClientDateTime now);

        void UpdateHeadDayOfWeek(UserId userId, DayOfWeek headDayOfWeek, JstClientDateTime now);

        /// <summary>
        /// The holidays parameter is DayOfWeeks rather than a single DayOfWeek.
        /// </summary>
        void UpdateHolidayDayOfWeeks(UserId userId, DayOfWeeks holidays, JstClientDateTime now);

        void UpdateShowOSCalendar(UserId userId, bool showOSCalendar, JstClientDateTime now);

        void UpdateShowRokuyo(UserId userId, bool showRokuyo, JstClientDateTime now);

        void UpdateStampScheduleShowType(UserId userId, StampScheduleShowType type, JstClientDateTime now);

        void UpdateTasksVisibility(UserId userId, TasksVisibility visibility, JstClientDateTime now);

        void UpdateInitialCalendarType(UserId userId, InitialCalendarType type, JstClientDateTime now);

        /// <summary>
        /// This setter and the next are keyed by UserClientId, not UserId. Band size and the
        /// applied theme are therefore stored per user client, while the settings above are stored
        /// per user.
        /// </summary>
        void UpdateCalendarBandSize(UserClientId userClientId, CalendarBandSize size, JstClientDateTime now);

        void UpdateApplyingTheme(UserClientId userClientId, ThemeId themeId, JstClientDateTime now);
    }
}
