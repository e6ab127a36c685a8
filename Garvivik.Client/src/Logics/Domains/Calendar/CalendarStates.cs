/*
 * Holds the calendar range in effect for each CalendarRangeType, where null means that kind of
 * view has no range yet.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class CalendarStates
    {
        public Dictionary<CalendarRangeType, CalendarRange?> Ranges { get; }

        public CalendarStates(Dictionary<CalendarRangeType, CalendarRange?> ranges)
        {
            Ranges = ranges;
        }

        /// <summary>
        /// Only the main calendar starts with a range, taken from the clock's current user date at
        /// call time; every other type starts null.
        /// </summary>
        public static CalendarStates GetInitial() => new CalendarStates(new Dictionary<CalendarRangeType, CalendarRange?>
        {
            [CalendarRangeType.Calendar] = Calendar.GetCalendarRange(GarvivikApplication.Current.Clock.Now().UserDate),
            [CalendarRangeType.Drawer] = null,
            [CalendarRangeType.Reminder] = null,
            [CalendarRangeType.SearchCalendar] = null,
            [CalendarRangeType.Widget] = null,
            [CalendarRangeType.WidgetListService] = null,
            [CalendarRangeType.StickyNotificationBar] = null
        });
    }
}
