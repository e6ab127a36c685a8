/*
 * Declares reads and writes of calendars, events, instances and reminders, keyed by
 * calendar-provider identifiers. Schedule lookups go by instance, by event and time, by first
 * start, or by a date range filtered to calendar IDs. Writes take an
 * IMutableCalendarProviderEntity, and deletes come in normal, whole, single, after and
 * after-exceptions forms. Holders must dispose it.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Interop
{
    public interface ICalendarProviderRepository : IDisposable
    {
        /// <summary>
        /// Annotated never to return null, like GetSchedules and GetReminders; the single lookups
        /// carry no such annotation.
        /// </summary>
        [NotNull]
        IReadOnlyList<CpCalendar> GetCalendars();

        CpEvent GetSchedule(CalendarProviderEventIdentifier id);

        CpEventInstanceBundle GetSchedule(CalendarProviderInstanceIdentifier id);

        CpEventInstanceBundle GetSchedule(CalendarProviderEventIdentifier id, DateTimeOffset instanceTime);

        CpEventInstanceBundle GetFirstScheduleByEventStart(
            DateTimeOffset start,
            CalendarProviderCalendarIdentifier[] calendarIds);

        CpEventInstanceBundle GetFirstScheduleByEventId(CalendarProviderEventIdentifier id);

        IEnumerable<CpEventInstanceBundle> GetSchedulesByEventId(CalendarProviderEventIdentifier id);

        [NotNull]
        IReadOnlyList<CpEventInstanceBundle> GetSchedules(
            DateTimeOffset startDate,
            DateTimeOffset endDate,
            CalendarProviderCalendarIdentifier[] calendarIds);

        [NotNull]
        IReadOnlyList<CpReminder> GetReminders(CalendarProviderEventIdentifier id);

        void Insert(IMutableCalendarProviderEntity cpEntity);

        void Update(IMutableCalendarProviderEntity cpEntity);

        void DeleteNormal(CalendarProviderEventIdentifier id);

        void DeleteAll(CalendarProviderEventIdentifier id);

        void DeleteSingle(CpEvent cpEvent, CpInstance cpInstance, CpEvent rootEvent);

        void DeleteAfter(CpEvent cpEvent, CpInstance cpInstance, CpEvent rootEvent);

        void DeleteAfterExceptions(CpInstance cpInstance, CpEvent rootEvent);

        void DeleteReminders(CalendarProviderEventIdentifier id);
    }
}
