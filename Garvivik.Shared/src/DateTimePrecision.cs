/*
 * Each value is a span in 100-nanosecond ticks, e.g. Seconds is 10,000,000 ticks.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum DateTimePrecision : long
    {
        Microseconds = 10,
        Milliseconds = 10 * 1000,
        Seconds = 10 * 1000 * 1000,
        Minutes = 10 * 1000 * 1000 * 60,
    }
}
