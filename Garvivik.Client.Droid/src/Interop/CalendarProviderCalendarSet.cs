/*
 * Caches the Android provider calendars known to the app, keyed by provider calendar id, and
 * reconciles that cache against the provider and the local database on Refresh. Refresh and
 * UpdateSettings run under one lock, while the lookups and enumeration read the current dictionary
 * without locking. Refresh builds a working copy, updates existing entries in place, removes
 * calendars whose token vanished, and creates entries for new ones through the shared
 * external-calendar data store. The copy replaces the live dictionary only when an entry was added
 * or removed; pure updates already act on the shared instances.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using Garvivik.Client.Interop;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Console = System.Console;

namespace Garvivik.Client.Droid.Interop
{
    public class CalendarProviderCalendarSet
    {
        public CalendarProviderCalendarSet()
        {
            _calendars = new Dictionary<CalendarProviderCalendarIdentifier, CalendarProviderCalendarInfo>();
        }

        /// <summary>
        /// Linear search over the cached calendars by account type, account name and display name;
        /// the first match is returned, or null.
        /// </summary>
        public CalendarProviderCalendarInfo GetCalendar(string accountType, string accountName, string calendarName)
            => _calendars.Values.FirstOrDefault(x => x.AccountType == accountType && x.AccountName == accountName && x.Name == calendarName);

        /// <summary>
        /// Returns true when any calendar was added, removed or changed in position, provider data
        /// or tracked settings.
        /// </summary>
        public bool Refresh(ClientCalendarSetId calendarSetId)
        {
            var hasChange = false;
            var hasRemove = false;
            var newCalendars = new Dictionary<ExternalCalendarToken, (CpCalendar, int)>();
            var cpCalendars = new Dictionary<ExternalCalendarToken, CpCalendar>();
            lock (_gate)
            {
                // Working copy, so entries can be added or removed without touching the dictionary
                // that unlocked readers may be using.
                var calendarsMap = new Dictionary<CalendarProviderCalendarIdentifier, CalendarProviderCalendarInfo>(_calendars);
                IReadOnlyList<CpCalendar> cpCalendarList;

                using (var repo = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.CreateRepository())
                {
                    cpCalendarList = repo.GetCalendars();
                }

                Dictionary<ExternalCalendarToken, CalendarSetItemData> setItemMap;
                using (var repo = DbRepositories.Calendar())
                {
                    // Database rows for this calendar set are ordered by client update time, then
                    // by id descending, before being collapsed to one settings entry per token.
                    setItemMap = repo
                        .GetExternalCalendars(calendarSetId, ExternalCalendarType.Android)
                        .OrderBy(x => x.Item1.ClientUpdatedAt)
                        .ThenByDescending(x => x.Item1.ExternalCalendarId)
                        .ToDistinctedDictionary(x => new ExternalCalendarToken(x.Item1.Token), x => x.Item2);
                }

                // Provider calendars are deduplicated by token before indexing, so positions count
                // only the kept ones. For example, rows A, A2 sharing A's token, then B give A
                // index 0 and B index 1.
                foreach (var (cpCalendar, index) in cpCalendarList.Distinct(x => x.Token).Select((x, i) => (x, i)))
                {
                    cpCalendars.Add(cpCalendar.Token, cpCalendar);
                    // Existing entries are matched by provider id, while the removal step below
                    // matches by token.
                    if (calendarsMap.ContainsKey(cpCalendar.Id))
                    {
                        var settings = new CalendarItemSourceSettings(
                            setItemMap.GetValueOrDefault(cpCalendar.Token),
                            null,
                            true);
                        if (calendarsMap[cpCalendar.Id].UpdateIfNeeded(cpCalendar, index, settings))
                        {
                            hasChange = true;
                        }
                    }
                    else
                    {
                        newCalendars.Add(cpCalendar.Token, (cpCalendar, index));
                        hasChange = true;
                    }
                }

                // ToArray takes a snapshot because entries are removed from the same map inside
                // the loop.
                foreach (var calendar in calendarsMap.Values.Where(x => !cpCalendars.ContainsKey(x.Token)).ToArray())
                {
                    calendarsMap.Remove(calendar.CalendarProviderId);
                    hasChange = true;
                    hasRemove = true;
                }

                if (newCalendars.Any())
                {
                    // Stored records are fetched or created for the raw tokens of the new
                    // calendars; each returned record is looked up again by its token to recover
                    // the provider row and index.
                    foreach (var externalCalendarData in ExternalCalendarHelper.GetOrAddExternalCalendarsData(ExternalCalendarType.Android, newCalendars.Values.Select(x => ExternalCalendarToken.UnsafeGetValue(x.Item1.Token))))
                    {
                        var ct = new ExternalCalendarToken(externalCalendarData.Token);

                        var (cpCalendar, index) = newCalendars[ct];
                        var settings = new CalendarItemSourceSettings(
                            setItemMap.GetValueOrDefault(ct),
                            null,
                            true);
                        calendarsMap.Add(cpCalendar.Id, CalendarProviderBridge.CreateCalendar(externalCalendarData, cpCalendar, index, settings));

                        hasChange = true;
                        hasRemove = true;
                    }
                }

                // Adding also sets hasRemove, so the map is swapped for both additions and
                // removals.
                if (hasRemove)
                {
                    Interlocked.Exchange(ref _calendars, calendarsMap);
                }
            }

            return hasChange;
        }

        /// <summary>
        /// Only the exact instance now cached under its provider id is accepted; any other instance
        /// or an unknown id throws ArgumentException. The entry is replaced with a fresh instance
        /// carrying the new settings, which callers should use from then on.
        /// </summary>
        public CalendarProviderCalendarInfo UpdateSettings(
            CalendarProviderCalendarInfo calendar, CalendarItemSourceSettings settings)
        {
            lock (_gate)
            {
                if (!_calendars.TryGetValue(calendar.CalendarProviderId, out var target))
                {
                    throw new System.ArgumentException("管理されていないカレンダーです。");
                }
                if (!ReferenceEquals(target, calendar))
                {
                    throw new System.ArgumentException("インスタンスが違います。");
                }

                var newCalendar = CalendarProviderBridge.CreateCalendar(calendar, settings);
                _calendars[calendar.CalendarProviderId] = newCalendar;
                return newCalendar;
            }
        }

        [NotNull]
        public CalendarProviderCalendarInfo GetCalendar(CalendarProviderCalendarIdentifier key) => _calendars[key];

        public CalendarProviderCalendarInfo GetCalendarOrDefault(CalendarProviderCalendarIdentifier key)
            => _calendars.GetValueOrDefault(key);

        [NotNull]
        public IEnumerable<CalendarProviderCalendarInfo> EnumerateCalendars => _calendars.Values;

        /// <summary>
        /// Replaced as a whole by Refresh and written in place by UpdateSettings, both while
        /// holding _gate.
        /// </summary>
        private Dictionary<CalendarProviderCalendarIdentifier, CalendarProviderCalendarInfo> _calendars;
        private readonly object _gate = new object();
    }
}
