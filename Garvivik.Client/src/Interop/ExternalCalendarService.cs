/*
 * Routes schedule lookups to the IExternalCalendarService registered for each
 * ExternalCalendarType. Only one service is kept per type, and lookups for a type with no
 * registered service return an empty list or null rather than failing.
 */
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Interop
{
    public sealed class ExternalCalendarService : IDisposable
    {
        private readonly Dictionary<ExternalCalendarType, IExternalCalendarService> _services;

        internal ExternalCalendarService()
        {
            this._services = new Dictionary<ExternalCalendarType, IExternalCalendarService>();
        }

        public void RegisterService(IExternalCalendarService service)
        {
            // Registering a second service for the same type replaces the first.
            this._services[service.SupportedCalendarType] = service;
        }

        [NotNull]
        public IReadOnlyList<IExternalSchedule> GetSchedulesByHistoryIdentifier(ExternalCalendarType type, string historyIdentifier)
            => this._services.GetValueOrDefault(type)?.GetSchedulesByHistoryIdentifier(historyIdentifier)
                ?? Array.Empty<IExternalSchedule>();

        public IExternalSchedule GetScheduleByHistoryIdentifier(ExternalCalendarType type, string historyIdentifier)
        {
            var schedules = this.GetSchedulesByHistoryIdentifier(type, historyIdentifier);
            switch (schedules.Count)
            {
                case 0: return null;
                case 1: return schedules[0];
                // With several matches, the first schedule whose calendar is writable wins; if
                // none is writable, the first schedule overall is returned.
                default:
                    var writableSchedules = schedules.Where(x => x.GetCalendar() is IWritableExternalCalendar).ToArray();
                    return (writableSchedules.Length == 0 ? schedules : writableSchedules)[0];
            }
        }

        public IExternalSchedule GetScheduleByIdentifier(ExternalItemKey key)
            => this._services.GetValueOrDefault(key.Type)?.GetScheduleByIdentifier(key);

        public void Dispose()
        {
            // Only forgets the registrations; the services themselves are not disposed here.
            _services.Clear();
        }
    }
}
