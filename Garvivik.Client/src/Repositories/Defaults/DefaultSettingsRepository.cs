/*
 * Changes single preference values for a user or a device client, with one setter per field. Each
 * setter fetches the relevant row and stops early when the lookup yields null or the stored value
 * already matches. Otherwise it assigns the field, stamps ClientUpdatedAt with the caller's time
 * and saves through UpdateData. The class keeps no fields of its own and each setter reads the row
 * fresh, so the setters can be called in any order. GetUserPreferenceData is the only read here
 * that uses the throwing lookup.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultSettingsRepository : DefaultDbRepositoryBase, ISettingsRepository
    {
        public DefaultSettingsRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        /// <summary>
        /// Throws if the preference does not exist, even though the return type is nullable.
        /// </summary>
        public UserPreferenceData? GetUserPreferenceData(UserId userId)
        {
            // The extra named argument selects the two-parameter base overload, so this is not a
            // recursive call to itself.
            return this.GetUserPreferenceData(userId, throwIfDeleted: true);
        }

        public void UpdateMonthlyCalendarType(UserId userId, MonthlyCalendarType calendarType,
            JstClientDateTime now)
        {
            // Every setter follows the same rule: a missing row is a silent no-op, a deleted row
            // throws, and an unchanged value skips the write. This way ClientUpdatedAt only moves
            // on a real change.
            var preference = this.GetUserPreferenceDataOrNull(userId, nullIfDeleted: true);
            // A null lookup ends the call with no write and no error, so the caller cannot tell it
            // apart from a successful change.
            if (preference == null)
                return;
            if (preference.MonthlyCalendarType == calendarType)
                return;
            preference.MonthlyCalendarType = calendarType;
            // The timestamp is assigned after the field and only on this path, so both land in the
            // same UpdateData write.
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }

        public void UpdateHeadDayOfWeek(UserId userId, System.DayOfWeek headDayOfWeek,
            JstClientDateTime now)
        {
            // Converts to the stored DayOfWeeks form before comparing, so the unchanged check
            // works against the saved value.
            var dayOfWeek = headDayOfWeek.ToDayOfWeeks();
            // The conversion above runs before the lookup, so it happens even when no row is found
            // and the call returns early.
            var preference = this.GetUserPreferenceDataOrNull(userId, nullIfDeleted: true);
            if (preference == null)
                return;
            if (preference.HeadDayOfWeek == dayOfWeek)
                return;
            preference.HeadDayOfWeek = dayOfWeek;
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }

        public void UpdateHolidayDayOfWeeks(UserId userId, DayOfWeeks holidays, JstClientDateTime now)
        {
            var preference = this.GetUserPreferenceDataOrNull(userId, nullIfDeleted: true);
            if (preference == null)
                return;
            // DayOfWeeks is compared as one whole value, so any difference in the set of days
            // triggers a write, and the assignment below replaces the stored set outright rather
            // than adding to it.
            if (preference.HolidayDayOfWeeks == holidays)
                return;
            preference.HolidayDayOfWeeks = holidays;
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }

        public void UpdateShowOSCalendar(UserId userId, bool showOSCalendar, JstClientDateTime now)
        {
            // This one setting lives in the app preference row, not the user preference row.
            var preference = this.GetUserAppPreferenceDataOrNull(userId, nullIfDeleted: true);
            if (preference == null)
                return;
            if (preference.ShowOSCalendar == showOSCalendar)
                return;
            preference.ShowOSCalendar = showOSCalendar;
            preference.ClientUpdatedAt = now;
            // This saves the app preference row, whose own ClientUpdatedAt moves; the user
            // preference row's timestamp is untouched.
            this.UpdateData(preference);
        }

        public void UpdateShowRokuyo(UserId userId, bool showRokuyo, JstClientDateTime now)
        {
            var preference = this.GetUserPreferenceDataOrNull(userId, nullIfDeleted: true);
            if (preference == null)
                return;
            // Calling with the flag the row already holds, such as true on true, writes nothing.
            if (preference.ShowRokuyo == showRokuyo)
                return;
            preference.ShowRokuyo = showRokuyo;
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }

        public void UpdateStampScheduleShowType(UserId userId, StampScheduleShowType type,
            JstClientDateTime now)
        {
            var preference = this.GetUserPreferenceDataOrNull(userId, nullIfDeleted: true);
            if (preference == null)
                return;
            // StampScheduleShowType is compared by value before assignment, so repeated calls with
            // the same type cost only the read.
            if (preference.StampScheduleShowType == type)
                return;
            preference.StampScheduleShowType = type;
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }

        public void UpdateTasksVisibility(UserId userId, TasksVisibility visibility, JstClientDateTime now)
        {
            var preference = this.GetUserPreferenceDataOrNull(userId, nullIfDeleted: true);
            if (preference == null)
                return;
            if (preference.TasksVisibility == visibility)
                return;
            preference.TasksVisibility = visibility;
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }

        public void UpdateInitialCalendarType(UserId userId, InitialCalendarType type, JstClientDateTime now)
        {
            var preference = this.GetUserPreferenceDataOrNull(userId, nullIfDeleted: true);
            if (preference == null)
                return;
            if (preference.InitialCalendarType == type)
                return;
            preference.InitialCalendarType = type;
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }

        public void UpdateCalendarBandSize(UserClientId userClientId, CalendarBandSize size,
            JstClientDateTime now)
        {
            // Band size and theme are stored per client, keyed by UserClientId, not per user.
            var preference = this.GetUserClientPreferenceDataOrNull(userClientId, nullIfDeleted: true);
            if (preference == null)
                return;
            // Only the row for this UserClientId is compared and changed, so setting a size for
            // one client leaves the rows of other clients as they are.
            if (preference.CalendarBandSize == size)
                return;
            preference.CalendarBandSize = size;
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }

        public void UpdateApplyingTheme(UserClientId userClientId, ThemeId themeId, JstClientDateTime now)
        {
            var preference = this.GetUserClientPreferenceDataOrNull(userClientId, nullIfDeleted: true);
            if (preference == null)
                return;
            // Whether the write happens depends on ThemeId's == operator. For example, requesting
            // the theme that is already applied returns here and keeps the old timestamp.
            if (preference.ThemeId == themeId)
                return;
            preference.ThemeId = themeId;
            preference.ClientUpdatedAt = now;
            this.UpdateData(preference);
        }
    }
}
