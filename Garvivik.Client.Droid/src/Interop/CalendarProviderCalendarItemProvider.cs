/*
 * Supplies device Calendar Provider calendars and their events to the shared complex calendar item
 * provider, and stores per-calendar-set visibility and color for them. ReloadCore refreshes the
 * application-wide calendar list for one calendar set and returns a snapshot of it.
 * GetCalendarItems fetches schedules in a date range from the sources the base class selects.
 * SaveSettings writes the settings row in a database transaction and then updates the in-memory
 * calendar list. Reloading and item retrieval both depend on the static IsEnabled flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Interop;

public class CalendarProviderCalendarItemProvider : ComplexCalendarItemProviderBase<ClientExternalCalendarId, CalendarProviderCalendarInfo>
{
    protected override IReadOnlyCollection<CalendarProviderCalendarInfo> ReloadCore(ClientCalendarSetId calendarSetId)
    {
        // When provider access is disabled, no calendars or items are returned and nothing is
        // refreshed.
        if (CalendarProviderCalendarService.IsEnabled == false)
        {
            return Array.Empty<CalendarProviderCalendarInfo>();
        }

        PlatformGarvivikApplication.Current.CalendarProviderCalendarService.Calendars.Refresh(calendarSetId);
        // ToArray reads the list after the Refresh above, so the refresh must run first for the
        // snapshot to show the current calendars.
        return PlatformGarvivikApplication.Current.CalendarProviderCalendarService.Calendars.EnumerateCalendars.ToArray();
    }

    public override IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate, IProfilerSession profilerSession)
    {
        // A null profiler session is allowed, because a using on null disposes nothing, so no
        // profiling is recorded.
        using (profilerSession?.Profile("CalendarProviderCalendar.GetCalendarItems", ProfilerCategory.Logics))
        {
            if (CalendarProviderCalendarService.IsEnabled == false)
            {
                return Array.Empty<ICalendarItem>();
            }

            // Only the sources returned by the base class's GetTargetedSources are queried, and
            // the date range is passed on unchanged.
            return CalendarProviderCalendarInfo.FetchSchedules(fromDate, toDate, GetTargetedSources());
        }
    }

    protected override CalendarProviderCalendarInfo SaveSettings(ClientCalendarSetId calendarSetId, CalendarProviderCalendarInfo source, CalendarItemSourceSettings settings)
    {
        // Position is not stored for device calendars, so supplying one is treated as a caller
        // error.
        if (settings.Position != null)
        {
            throw new ArgumentException($"{nameof(settings.Position)} はこの局面では使われない", nameof(settings));
        }

        // One timestamp is taken, so a newly inserted row gets equal created and updated times.
        var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

        using (var calendarRepository = DbRepositories.CalendarWithTransaction())
        {
            // Settings are keyed by calendar set and external calendar id; a missing row is
            // inserted and an existing one updated.
            var sourceId = new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(source.Id);
            var calendarSetItem = calendarRepository.GetCalendarSetItem(calendarSetId, CalendarSetItemType.ExternalCalendar, sourceId);
            if (calendarSetItem == null)
            {
                calendarRepository.Insert(new CalendarSetItemData
                {
                    CalendarSetId = calendarSetId,
                    ItemType = CalendarSetItemType.ExternalCalendar,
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
                // An update changes only visibility, color and the update time, leaving the
                // creation and deletion times as stored.
                calendarSetItem.IsVisible = settings.IsVisible;
                calendarSetItem.Color = settings.Color;
                calendarSetItem.ClientUpdatedAt = now;
                calendarRepository.Update(calendarSetItem);
            }

            // This is the only commit; an exception from Insert or Update skips it.
            calendarRepository.CompleteTransaction();
        }

        // The in-memory calendar list is updated only after the database commit.
        var result = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.Calendars.UpdateSettings(source, settings);
        // The caller gets the instance returned by UpdateSettings rather than the source that was
        // passed in.
        return result;
    }
}
