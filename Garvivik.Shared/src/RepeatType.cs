/*
 * Six repeat rules numbered 1 to 6; MonthlyReverseDayOfWeek comes last at 6, not beside the other
 * monthly kinds.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum RepeatType
    {
        Daily = 1,
        Weekly = 2,
        MonthlyDay = 3,
        MonthlyDayOfWeek = 4,
        Yearly = 5,
        MonthlyReverseDayOfWeek = 6,
    }
}
