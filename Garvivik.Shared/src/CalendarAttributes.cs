/*
 * Flags where Individual is bit 0 and Inbox is bit 10, value 1024.
 */
#nullable enable
using System;

namespace Garvivik.Shared
{
    [Flags]
    public enum CalendarAttributes
    {
        None = 0,
        Individual = 1,
        Inbox = 1024,
    }
}
