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
    }
}
