/*
 * One bit per weekday, Sunday in bit 0 through Saturday in bit 6; All ORs the seven bits together,
 * giving 127.
 */
#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    [Flags]
    public enum DayOfWeeks
    {
        None = 0,
        Sunday = 1 << 0,
        Monday = 1 << 1,
        Tuesday = 1 << 2,
        Wednesday = 1 << 3,
        Thursday = 1 << 4,
        Friday = 1 << 5,
        Saturday = 1 << 6,
        All = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday
    }
}
