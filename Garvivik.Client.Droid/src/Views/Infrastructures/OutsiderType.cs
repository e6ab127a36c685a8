namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// Members are numbered by declaration order, so inserting one shifts later values.
    /// </summary>
    public enum OutsiderType
    {
        ScheduleDetail,
        TaskDetail,
        AccountModifyMailAddress,
        AccountModifyPassword,
        StampShopDetail,
        ThemeShopDetail,
        InAppWebContents,
        CalendarItemCreation,
        GenericWebView,
        TaskEdit,
        NoteEdit,
        DiaryEdit,
        StickyNotificationBarSettings,
        /// <summary>
        /// Transitions from the bulletin board, from quitting and from the app password screen;
        /// the detail screens let them pass (ScheduleDetailActivity, TaskDetailActivity).
        /// </summary>
        Board,
        Quit,
        AppPassword,
    }
}
