/*
 * Six badge modes numbered 1 to 6; None is 1, not 0, so the zero default matches no mode.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum AppBadgeType
    {
        None = 1,
        TodaysUnfinishedTaskCount = 2,
        PastUnfinishedTaskCount = 3,
        TodaysAndPastUnfinishedTaskCount = 4,
        TodaysDate = 5,
        TodaysScheduleCount = 6,
    }
}
