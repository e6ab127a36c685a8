/*
 * Maps external calendar tokens to their stored records, creating and inserting records for tokens
 * that are not yet in the repository. Also provides a refetch trigger and a comparison used to
 * sort external calendars.
 */
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Interop
{
    public static class ExternalCalendarHelper
    {
        public static IReadOnlyList<ExternalCalendarData> GetOrAddExternalCalendarsData(
            ExternalCalendarType type, IEnumerable<string> tokens)
        {
            Dictionary<string, ExternalCalendarData> extCalendars;

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            var hasNewData = false;
            ExternalCalendarData[] calendarsInOrder;
            using (var repo = DbRepositories.ExternalCalendar())
            {
                // Existing rows of this type are ordered by ClientUpdatedAt, then by descending
                // ExternalCalendarId, and collapsed to one record per token before the lookup.
                extCalendars = repo.GetExternalCalendars(type)
                    .OrderBy(x => x.ClientUpdatedAt).ThenByDescending(x => x.ExternalCalendarId).ToDistinctedDictionary(x => x.Token);

                // The result follows the order of the given tokens, not the repository order; an
                // empty token list returns an empty array without opening a transaction.
                calendarsInOrder = tokens.Select(token =>
                    {
                        if (!extCalendars.TryGetValue(token, out var existing))
                        {
                            // New records have no ExternalCalendarId yet, and that default id is
                            // what selects them for insertion below.
                            existing = new ExternalCalendarData
                            {
                                UserId = GarvivikApplication.Current.UserContext.UserId,
                                CalendarType = type,
                                Token = token,
                                ClientCreatedAt = now,
                                ClientUpdatedAt = now,
                                ClientDeletedAt = null,
                            };
                            hasNewData = true;
                        }

                        return existing;
                    })
                    .ToArray();

                // All inserts run in one transaction, which is started only when at least one
                // token was new.
                if (hasNewData)
                {
                    repo.EnableTransaction();

                    foreach (var x in calendarsInOrder.Where(x => x.ExternalCalendarId == default))
                    {
                        repo.Insert(x);
                    }

                    repo.CompleteTransaction();
                }
            }

            return calendarsInOrder;
        }

        public static void RefetchAllExternalItems<TProvider>()
            where TProvider : ICalendarItemProvider
        {
            // The updater is disposed when the method returns, after the refetch has been
            // requested on it.
            using var updater = GarvivikApplication.Current.Calendar.BeginUpdate();
            updater.RefetchAllExternalItems<TProvider>();
        }

        public static int Compare<TCalendar>(TCalendar calendarX, ISortableExternalCalendar calendarY)
            where TCalendar : class, ISortableExternalCalendar
        {
            if (ReferenceEquals(calendarX, calendarY)) return 0;
            // Nulls sort after every calendar, and two nulls are equal through the reference
            // check. When TryCompareTo cannot decide, CalendarTypeOrder settles the order.
            if (calendarX == null) return 1;
            if (calendarY == null) return -1;

            var tryCompareResult = calendarX.TryCompareTo(calendarY);
            if (tryCompareResult.HasValue) return tryCompareResult.GetValueOrDefault();

            return calendarX.CalendarTypeOrder.CompareTo(calendarY.CalendarTypeOrder);
        }
    }
}
