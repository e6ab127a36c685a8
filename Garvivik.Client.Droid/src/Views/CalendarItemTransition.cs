/*
 * Maps a calendar item to the arguments or intent that open its detail screen. Schedule-like items
 * go to the schedule detail screen, and each kind supplies its own key: an id, a routine id with
 * its repeat order, an anomaly's routine id, or a provider instance identifier. Termed tasks go to
 * the task detail screen. Any other item, including null, gives null. The intent helper builds on
 * the argument helper and gives null if either the context or the arguments are missing.
 */
using Android.App;
using Android.Content;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 予定・予定以外の表示画面間での遷移に用います。
    /// </summary>
    public static class CalendarItemTransition
    {
        public static Infrastructures.ActivityArgs GetShowItemDetailActivityArgs(ICalendarItem item, bool refetchItemsOnSave = false)
        {
            // The cases are tested in order and the first match wins. An item matching more than
            // one pattern takes the earliest one, and ITermedTask is checked only after the
            // schedule types.
            switch (item)
            {
                case Schedule schedule:
                    return ScheduleDetailActivity.Args.Create(schedule.Id);

                case RoutineScheduleItem routine:
                    return ScheduleDetailActivity.Args.Create(routine.RoutineId, routine.RepeatOrder);

                case AnomalySchedule anomaly:
                    return ScheduleDetailActivity.Args.Create(anomaly.AnomalyRoutineId);

                case ReadOnlySchedule readOnlySchedule:
                    return ScheduleDetailActivity.Args.Create(readOnlySchedule.Id);

                case ReadableCalendarProviderSchedule readableCalendarProviderSchedule:
                    // Only this case passes refetchItemsOnSave on. The other branches ignore the
                    // flag.
                    return ScheduleDetailActivity.Args.Create(readableCalendarProviderSchedule.InstanceIdentifier, refetchItemsOnSave: refetchItemsOnSave);

                case ITermedTask termedTask:
                    // Tasks opened here are marked as coming from the calendar.
                    return TaskDetailActivity.Args.Create(termedTask.Id, fromCalendar: true);


                default:
                    return null;
            }
        }

        public static Intent GetShowItemDetailIntent(ICalendarItem item, Context context, bool refetchItemsOnSave = false)
        {
            if (context == null)
            {
                return null;
            }

            // The null-conditional operator lets an unknown item give a null intent instead of
            // throwing.
            return GetShowItemDetailActivityArgs(item, refetchItemsOnSave)?.ToIntent(context);
        }
    }
}
