/*
 * Two tabs numbered from 0, so Note is the default value.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum DiaryNoteTabType
    {
        Note = 0,
        Diary = 1,
    }
}
