/*
 * Flags DefaultCalendarSet (1) and CreatedByUser (2) combine by OR; zero means neither is set.
 */
#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    [Flags]
    public enum CalendarSetAttributes
    {
        None = 0,
        DefaultCalendarSet = 1,
        CreatedByUser = 2,
    }
}
