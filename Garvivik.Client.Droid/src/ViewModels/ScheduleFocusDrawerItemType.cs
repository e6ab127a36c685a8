
/*
 * Kinds of rows in the schedule focus drawer: day headers, several kinds of schedule, tasks,
 * stamps and dividers, plus None.
 */
namespace Garvivik.Client.Droid.ViewModels
{
    public enum ScheduleFocusDrawerItemType
    {
        None,

        DayHeader,

        ScheduleCreation,
        GarvivikSchedule,
        Task,
        ReadOnlySchedule,
        ExternalSchedule,
        StandaloneStamps,

        /// <summary>
        /// 区切り線。
        /// </summary>
        Divider,
    }
}
