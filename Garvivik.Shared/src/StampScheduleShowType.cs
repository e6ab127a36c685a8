/*
 * Two display modes numbered 1 and 2, zero left undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum StampScheduleShowType
    {
        StampOnly = 1,
        StampAndSchedule = 2,
    }
}
