/*
 * Five codes numbered 1 to 5, the last two named only as reserved.
 */
#nullable enable
using System.Collections.Immutable;
using Garvivik.Shared;

namespace Garvivik.Shared
{
    public enum ExternalCalendarType
    {
        iOS = 1,
        Android = 2,
        GoogleCalendar = 3,
        Reserved1 = 4,
        Reserved2 = 5,
    }
}
