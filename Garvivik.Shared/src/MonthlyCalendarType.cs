/*
 * Two layouts numbered 1 and 2, zero left undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum MonthlyCalendarType
    {
        Vertical = 1,
        Horizontal = 2,
    }
}
