/*
 * Maps a UserPreferenceRealmObjectV1 to UserPreferenceData, a user's calendar display settings.
 * These cover the head day of the week, initial and monthly calendar types, ShowRokuyo, the
 * default calendar and schedule types, task visibility, event appearances, stamp display, holiday
 * weekdays and the starred task list name.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserPreferenceData ToData([NotNull] this UserPreferenceRealmObjectV1 realmObject)
        {
            // HeadDayOfWeek and HolidayDayOfWeeks are both cast to DayOfWeeks, one enum type used
            // for two separate settings. AlldayEventAppearance and NormalEventAppearance share
            // CalendarEventAppearance. DefaultExternalCalendarKey and StarredTaskListName are
            // assigned as stored strings. Every enum member is a direct cast with no range check.
            return new UserPreferenceData
            {
                UserId = new UserId(realmObject.UserId),
                HeadDayOfWeek = (DayOfWeeks)realmObject.HeadDayOfWeek,
                InitialCalendarType = (InitialCalendarType)realmObject.InitialCalendarType,
                MonthlyCalendarType = (MonthlyCalendarType)realmObject.MonthlyCalendarType,
                ShowRokuyo = realmObject.ShowRokuyo,
                DefaultCalendarType = (CalendarType)realmObject.DefaultCalendarType,
                DefaultExternalCalendarKey = realmObject.DefaultExternalCalendarKey,
                DefaultScheduleType = (DefaultScheduleType)realmObject.DefaultScheduleType,
                TasksVisibility = (TasksVisibility)realmObject.TasksVisibility,
                AlldayEventAppearance = (CalendarEventAppearance)realmObject.AlldayEventAppearance,
                NormalEventAppearance = (CalendarEventAppearance)realmObject.NormalEventAppearance,
                StampScheduleShowType = (StampScheduleShowType)realmObject.StampScheduleShowType,
                HolidayDayOfWeeks = (DayOfWeeks)realmObject.HolidayDayOfWeeks,
                StarredTaskListName = realmObject.StarredTaskListName,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
