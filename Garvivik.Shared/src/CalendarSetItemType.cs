/*
 * Four item kinds numbered 1 to 4, with zero left undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum CalendarSetItemType
    {
        CalendarLabel = 1,
        ExternalCalendar = 2,
        Project = 3,
        ReadOnlyCalendar = 4,
    }
}
