/*
 * Flags Inbox (1) and Stamp (2) may be set together, giving 3.
 */
#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    [Flags]
    public enum CalendarLabelDefinitionAttributes
    {
        None = 0,
        Inbox = 1,
        Stamp = 2,
    }
}
