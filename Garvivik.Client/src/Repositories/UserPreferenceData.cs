/*
 * Holds a user's calendar and task display preferences keyed by UserId. They range from the head
 * day of week and calendar types to event appearance, stamp display, holiday days and the starred
 * task list name.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class UserPreferenceData : UserDataObjectBase
    {
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public DayOfWeeks HeadDayOfWeek { get; set; }
        [NotNull] public InitialCalendarType InitialCalendarType { get; set; }
        [NotNull] public MonthlyCalendarType MonthlyCalendarType { get; set; }
        [NotNull] public bool ShowRokuyo { get; set; }
        [NotNull] public CalendarType DefaultCalendarType { get; set; }
        /// <summary>
        /// This is the only optional member; every other preference in this class is marked
        /// [NotNull].
        /// </summary>
        public string DefaultExternalCalendarKey { get; set; }
        [NotNull] public DefaultScheduleType DefaultScheduleType { get; set; }
        [NotNull] public TasksVisibility TasksVisibility { get; set; }
        [NotNull] public CalendarEventAppearance AlldayEventAppearance { get; set; }
        [NotNull] public CalendarEventAppearance NormalEventAppearance { get; set; }
        [NotNull] public StampScheduleShowType StampScheduleShowType { get; set; }
        /// <summary>
        /// Uses the same DayOfWeeks type as HeadDayOfWeek above.
        /// </summary>
        [NotNull] public DayOfWeeks HolidayDayOfWeeks { get; set; }
        [NotNull] public string StarredTaskListName { get; set; }

        public override string ToString() => $"{nameof(UserPreference)}({string.Join(", ", UserId)})";

        /// <summary>
        /// MemberwiseClone copies each field, so strings and any other referenced members are
        /// shared between the copy and the original.
        /// </summary>
        public UserPreferenceData ShallowClone() => (UserPreferenceData)MemberwiseClone();
    }
}
