/*
 * Per-user defaults used when creating calendar items: default schedule and stamp calendars,
 * all-day preference and reminder margins, each update stamped with a time.
 */
using System;
using System.Collections.Immutable;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Shared;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarItemCreationDefaultsRepository : IDbRepository, System.IDisposable
    {
        void UpdateDefaultScheduleCalendar(UserId userId, ClientCalendarLabelDefinitionId id, JstClientDateTime now);
        /// <summary>
        /// Overload storing an external calendar by string key instead of a label definition id.
        /// </summary>
        void UpdateDefaultScheduleCalendar(UserId userId, string externalCalendarKey, JstClientDateTime now);
        void UpdateDefaultStampCalendar(UserId userId, ClientCalendarLabelDefinitionId id, JstClientDateTime now);
        void UpdateDefaultScheduleType(UserId userId, bool preferAllday, JstClientDateTime now);
        /// <summary>
        /// Margins arrive as an ImmutableHashSet, not the sorted set schedules use, so no order is
        /// carried.
        /// </summary>
        void UpdateDefaultAlldayReminderPreference(UserId userId, ImmutableHashSet<MarginMinutes> marginMinutes, JstClientDateTime now);
        void UpdateDefaultScheduleReminderPreference(UserId userId, ImmutableHashSet<MarginMinutes> marginMinutes, JstClientDateTime now);

        CalendarLabelDefinitionData GetLabelDefinitionById(ClientCalendarLabelDefinitionId labelId);
    }
}
