/*
 * Builds the app's calendar-provider objects from provider rows and keys. It picks a writable or
 * read-only calendar wrapper, or rebuilds one with new settings. It parses instance keys and
 * '!'-separated global identifiers, turns an event instance into a schedule linked to the root of
 * its exception chain, and fills a new reminder row. All members are static and keep no state of
 * their own.
 */
using System;
using Android.Content;
using Android.Provider;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Interop
{
    public static class CalendarProviderBridge
    {
        /// <summary>
        /// Lower end of the supported date range; LastDate below is the upper end.
        /// </summary>
        public static UserDate FirstDate { get; } = new(1902, 1, 1);
        public static UserDate LastDate { get; } = new(2037, 12, 31);

        public static CalendarProviderCalendarInfo CreateCalendar(
            ExternalCalendarData externalCalendarData,
            CpCalendar cpCalendar,
            int index,
            CalendarItemSourceSettings settings)
        {
            // The calendar's CanEdit flag alone decides the wrapper type; both wrappers get the
            // same data, index and settings.
            return cpCalendar.CanEdit
                ? new WritableCalendarProviderCalendar(externalCalendarData, cpCalendar, index, settings)
                : new ReadableCalendarProviderCalendar(externalCalendarData, cpCalendar, index, settings);
        }

        public static CalendarProviderCalendarInfo CreateCalendar(
            [NotNull] CalendarProviderCalendarInfo calendarInfo,
            [NotNull] CalendarItemSourceSettings settings)
        {
            // Keeps the wrapper's kind and swaps in the given settings. The writable arm is tested
            // first, so an instance matching that type is always rebuilt as writable. Any other
            // subtype throws ArgumentException.
            return calendarInfo switch
            {
                WritableCalendarProviderCalendar writableCalendarProviderCalendar => new WritableCalendarProviderCalendar(
                    writableCalendarProviderCalendar, settings),
                ReadableCalendarProviderCalendar readonlyCalendarProviderCalendar => new ReadableCalendarProviderCalendar(
                    readonlyCalendarProviderCalendar, settings),
                _ => throw new ArgumentException(),
            };
        }

        public static CalendarProviderInstanceIdentifier Parse(ExternalItemKey key)
        {
            // Only Android keys are accepted, and the identifier must be a decimal long or
            // long.Parse throws.
            if (key.Type != ExternalCalendarType.Android)
                throw new ArgumentException($"Type of the key must be {ExternalCalendarType.Android}", nameof(key));

            return new(long.Parse(key.Identifier));
        }

        public static (string, string, string, DateTimeOffset) Parse(string globalIdentifier)
        {
            // The identifier needs at least four '!'-separated parts; fewer throw
            // IndexOutOfRangeException and parts after the fourth are ignored. The fourth part is
            // Unix milliseconds, so "a!b!c!0" yields ("a", "b", "c") with the Unix epoch at UTC.
            var split = globalIdentifier.Split('!');
            return (
                split[0],
                split[1],
                split[2],
                DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(split[3]))
            );
        }

        public static ReadableCalendarProviderSchedule CreateSchedule(
            [NotNull] CpEventInstanceBundle cpInstance,
            [NotNull] ICalendarProviderRepository repository,
            System.Collections.Generic.Dictionary<CalendarProviderEventIdentifier, CpEvent> eventCache = null)
        {
            // Follows OriginalId links upward until an event has none or its parent can't be
            // found. It checks the optional cache before the repository and caches each parent it
            // fetches, so later calls sharing the cache skip those repository lookups.
            CpEvent FindRoot(CpEvent target)
            {
                if (!target.OriginalId.HasValue)
                {
                    return target;
                }

                CpEvent parent;
                if (eventCache != null)
                {
                    if (eventCache.TryGetValue(target.OriginalId.Value, out parent))
                    {
                        return FindRoot(parent);
                    }
                }

                parent = repository.GetSchedule(target.OriginalId.Value);
                if (parent == null)
                {
                    return target;
                }

                if (eventCache != null)
                {
                    eventCache[parent.Id] = parent;
                }

                return FindRoot(parent);
            }

            // An instance whose calendar isn't among the service's known calendars yields null.
            var calendarInfo = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.Calendars
                .GetCalendarOrDefault(cpInstance.Event.CalendarId);
            if (calendarInfo == null)
            {
                return null;
            }

            // Both paths return through the readable type; whether the calendar implements
            // IWritableExternalCalendar decides if the writable subtype is built.
            if (calendarInfo is not IWritableExternalCalendar)
            {
                return new ReadableCalendarProviderSchedule(cpInstance.Event, cpInstance.Instance, FindRoot(cpInstance.Event));
            }

            return new WritableCalendarProviderSchedule(cpInstance.Event, cpInstance.Instance, FindRoot(cpInstance.Event));
        }

        public static CpReminder CreateReminder(
            CalendarProviderEventIdentifier eventIdentifier,
            MarginMinutes marginMinutes,
            bool isAllday)
        {
            // Example: a 540-minute margin on an all-day event gives 540 − 1440 = −900 minutes,
            // while a timed event keeps 540.
            return new()
            {
                EventId = eventIdentifier,
                Method = RemindersMethod.Alert,
                Minutes = MarginMinutes.UnsafeGetValue(marginMinutes) - (isAllday ? 1440 : 0),
            };
        }
    }
}
