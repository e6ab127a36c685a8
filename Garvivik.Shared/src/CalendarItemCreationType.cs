/*
 * Three creation kinds numbered from 0, so Schedule is the default.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum CalendarItemCreationType
    {
        Schedule = 0,
        Task = 1,
        Stamp = 2,
    }
}
