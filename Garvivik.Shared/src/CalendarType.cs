/*
 * Two calendar kinds numbered 1 and 2, leaving zero undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum CalendarType
    {
        Garvivik = 1,
        External = 2,
    }
}
