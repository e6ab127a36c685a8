/*
 * Bit flags hinting which screens to show; each value is a distinct power of two, so CalendarFirst
 * | StampPlacement combines to 9.
 */
using System;

namespace Garvivik.Client.Infrastructures
{
    /// <summary>
    /// 表示すべき画面のヒントを表す列挙型です。
    /// </summary>
    [Flags]
    public enum ViewsToShowHint
    {
        None = 0,
        CalendarFirst = 1,
        CalendarViewSelection = 2,
        ScheduleCreation = 4,
        StampPlacement = 8,
        ScheduleOrTaskDetail = 16,
        NoteListWhenMultipleNoteExists = 32,
        DiaryDetailOrEdit = 64,
    }
}
