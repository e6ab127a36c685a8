/*
 * Owner kinds with fixed values: schedules are 1 to 4, tasks 5 to 7.
 */
namespace Garvivik.Client.Droid.Views.Helpers
{
    public enum WidgetOwnerType
    {
        Schedule = 1,
        RoutineSchedule = 2,
        AnomalySchedule = 3,
        ExternalSchedule = 4,

        Task = 5,
        RoutineTask = 6,
        AnomalyTask = 7,
    }
}
