/*
 * A flag set whose only member is None (0); no flag bits are defined.
 */
#nullable enable
using System;

namespace Garvivik.Shared
{
    [Flags]
    public enum ScheduleAttributes
    {
        None = 0,
    }
}
