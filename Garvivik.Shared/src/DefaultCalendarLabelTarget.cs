/*
 * Two target kinds numbered 1 and 2, with zero left undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum DefaultCalendarLabelTarget
    {
        Schedule = 1,
        StampSchedule = 2,
    }
}
