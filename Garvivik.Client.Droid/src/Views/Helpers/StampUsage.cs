/*
 * Stamp usage contexts grouped by screen; values are implicit, so inserting a member shifts the
 * numbers of all later ones.
 */
namespace Garvivik.Client.Droid.Views.Helpers
{
    public enum StampUsage
    {
        Dragging,

        MonthlyCalendar,
        CalendarDrawerSchedule,
        CalendarDrawerStandalone,

        ScheduleCreation,
        ScheduleDetail,
        ScheduleEditor,

        StampPanel,
        StampPanelTab,

        Tutorial,

        WidgetMonthlyCalendar,
        WidgetScheduleList,

        StickyNotificationBar,
    }
}
