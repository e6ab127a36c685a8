/*
 * Lists read-only calendars as item sources. Every calendar in the master data appears, whether or
 * not the calendar set has an item for it. ReloadCore joins each master calendar with the calendar
 * set item stored for it, if any, and with the user's preference. GetCalendarItems fetches
 * read-only schedules for the targeted calendars in a date range. SaveSettings rejects positions,
 * then inserts or overwrites the set item's visibility and color inside a transaction. It returns
 * a new info object sharing the same master data and preference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// Garvivik の全ユーザで共通のカレンダの一覧を提供する。
    /// </summary>
    public class GarvivikReadOnlyCalendarItemProvider : ComplexCalendarItemProviderBase<ReadOnlyCalendarId, GarvivikReadOnlyCalendarInfo>
    {
        protected override IReadOnlyCollection<GarvivikReadOnlyCalendarInfo> ReloadCore(ClientCalendarSetId calendarSetId)
        {
            Dictionary<ReadOnlyCalendarId, CalendarSetItemData> calendarSetItems;
            using (var repo = DbRepositories.Calendar())
            {
                // Set items are keyed by their id cast to a read-only calendar id. ToDictionary
                // throws if two items share an id.
                calendarSetItems = repo.GetCalendarSetItemsForReadOnlyCalendar(calendarSetId).ToDictionary(x => x.ItemId.Cast(ObjectId.ReadOnlyCalendar), x => x);

                // ToArray runs the projection while the repository is still open. Enumerating
                // lazily after the using block would call a disposed repository.
                return GarvivikApplication.Current.Repositories.Master.ReadOnlyCalendarsById.Value.Values.Select(x =>
                {
                    // The preference is fetched with one repository call per calendar. A calendar
                    // with no preference falls back to its default color.
                    UserReadOnlyCalendarPreferenceData preference = repo.GetReadOnlyCalendarPreferenceById(x.ReadOnlyCalendarId);
                    // A calendar with no set item gets a null item passed into its settings.
                    var settings = new CalendarItemSourceSettings(calendarSetItems.GetValueOrDefault(x.ReadOnlyCalendarId), null);
                    return new GarvivikReadOnlyCalendarInfo(x, preference, settings);
                }).ToArray();
            }
        }

        public override IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate, IProfilerSession profilerSession)
        {
            using (profilerSession?.Profile("ReadOnlyCalendar.GetCalendarItems", ProfilerCategory.Logics))
            {
                ReadOnlyCalendarId[] readOnlyCalendarIds = GetTargetedSources().Select(x => x.Id).ToArray();
                // Unlike the other providers, no object pool or profiler session is passed on to
                // the query.
                return ReadOnlySchedule.GetMany(fromDate, toDate, readOnlyCalendarIds);
            }
        }

        protected override GarvivikReadOnlyCalendarInfo SaveSettings(ClientCalendarSetId calendarSetId, GarvivikReadOnlyCalendarInfo source, CalendarItemSourceSettings settings)
        {
            // Read-only calendars take no position, so supplying one throws before any database
            // work is done.
            if (settings.Position != null)
            {
                throw new ArgumentException("Position はこの局面では使われない", nameof(settings));
            }

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.CalendarWithTransaction())
            {
                var sourceId = new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(source.Id);
                CalendarSetItemData item = repo.GetCalendarSetItem(calendarSetId, CalendarSetItemType.ReadOnlyCalendar, sourceId);
                if (item == null)
                {
                    repo.Insert(new CalendarSetItemData
                    {
                        CalendarSetId = calendarSetId,
                        ItemType = CalendarSetItemType.ReadOnlyCalendar,
                        ItemId = sourceId,
                        IsVisible = settings.IsVisible,
                        Color = settings.Color,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = null,
                    });
                }
                else
                {
                    // An existing row is always rewritten and ClientUpdatedAt is refreshed, even
                    // when visibility and color are unchanged.
                    item.IsVisible = settings.IsVisible;
                    item.Color = settings.Color;
                    item.ClientUpdatedAt = now;
                    repo.Update(item);
                }

                repo.CompleteTransaction();
            }

            return new GarvivikReadOnlyCalendarInfo(source, settings);
        }
    }
}
