using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized general user preferences: week start day, initial and monthly calendar types,
    /// rokuyo display, defaults for new schedules, task visibility, event appearance, stamp
    /// display, holiday weekdays and the starred task list name. Unlike its siblings it implements
    /// no IIdentifiable, so it exposes no object id of its own.
    /// </summary>
    public class UserPreferenceResponse : SynchronizationResponseBase
    {
        public DayOfWeeks HeadDayOfWeek { get; set; }
        public InitialCalendarType InitialCalendarType { get; set; }
        public MonthlyCalendarType MonthlyCalendarType { get; set; }
        public bool ShowRokuyo { get; set; }
        public CalendarType DefaultCalendarType { get; set; }
        /// <summary>
        /// A plain string key, not a typed id like the other fields.
        /// </summary>
        public string DefaultExternalCalendarKey { get; set; }
        public DefaultScheduleType DefaultScheduleType { get; set; }
        public TasksVisibility TasksVisibility { get; set; }
        /// <summary>
        /// All-day and normal events share the CalendarEventAppearance type but are set separately.
        /// </summary>
        public CalendarEventAppearance AlldayEventAppearance { get; set; }
        public CalendarEventAppearance NormalEventAppearance { get; set; }
        public StampScheduleShowType StampScheduleShowType { get; set; }
        public DayOfWeeks HolidayDayOfWeeks { get; set; }
        public string StarredTaskListName { get; set; }
    }
}
