/*
 * Source of notification entries: those for a given day, and filler entries from now up to
 * rangeEnd, capped at maxCount.
 */
using System.Collections.Generic;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Notifications
{
    public interface INotificationEntryProvider<out TEntry>
        where TEntry : NotificationEntry
    {
        IEnumerable<TEntry> EnumerateNotificationEntries(CalendarDay day);
        IEnumerable<TEntry> EnumerateFillerNotificationEntries(UserDateTime now, UserDate rangeEnd, int maxCount);
    }
}
