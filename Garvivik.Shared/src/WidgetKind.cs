/*
 * Widget codes are grouped by platform: iOS kinds take 101 to 107 and Android kinds 201 to 204, so
 * the hundreds digit tells the platform.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum WidgetKind
    {
        iOSTodaySmall = 101,
        iOSTodayMedium = 102,
        iOSCreationButtons = 103,
        iOSWeeklyCalendar = 104,
        iOSMonthlyCalendar = 105,
        iOSTaskList = 106,
        iOSNote = 107,

        AndroidMonthlyCalendar = 201,
        AndroidWeeklyCalendar = 202,
        AndroidScheduleList = 203,
        AndroidTodoList = 204,
    }
}
