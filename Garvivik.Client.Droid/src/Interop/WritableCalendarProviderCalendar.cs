/*
 * Inserts a new event, or an exception to a recurring event, into an Android calendar-provider
 * calendar, then reads the stored event back as a writable schedule. The public methods and the
 * interface implementation all funnel into CreateScheduleCore. That method builds a CpEvent,
 * converts times for timed or all-day events, and inserts the event and then one reminder per
 * margin. The interface entry point opens its own repository and, when a content observer exists,
 * keeps an update scope open while the write runs.
 */
using System;
using System.Collections.Immutable;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Droid.Interop {
    public class WritableCalendarProviderCalendar : ReadableCalendarProviderCalendar, IWritableExternalCalendar {
        public WritableCalendarProviderCalendar(WritableCalendarProviderCalendar cpCalendar, CalendarItemSourceSettings settings)
            : base(cpCalendar, settings) { }
        public WritableCalendarProviderCalendar(ExternalCalendarData externalCalendarData, CpCalendar cpCalendar, int index, CalendarItemSourceSettings settings)
            : base(externalCalendarData, cpCalendar, index, settings) { }

        public WritableCalendarProviderSchedule CreateSchedule(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes, ICalendarProviderRepository repo) {
            return CreateScheduleCore(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo);
        }

        public WritableCalendarProviderSchedule CreateExceptionSchedule(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes, ICalendarProviderRepository repo, CalendarProviderEventIdentifier originalId, DateTimeOffset originalInstanceTime, bool originalIsAllday) {
            return CreateScheduleCore(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo, originalId, originalInstanceTime, originalIsAllday);
        }

        WritableCalendarProviderSchedule? CreateScheduleCore(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes, ICalendarProviderRepository repo, CalendarProviderEventIdentifier? originalId = null, DateTimeOffset? originalInstanceTime = null, bool? originalIsAllday = null) {
            // Timed values keep their own offset. All-day values become UTC midnight of their
            // date. An end date is pushed one day later, because the stored end is exclusive: an
            // all-day event on day D alone ends at midnight of D+1.
            DateTimeOffset GetDateTimeOffset(UserDateTime date, bool isEnd) {
                if (!isAllday) {
                    return UserDateTime.ToDateTimeOffset(date);
                }
                else {
                    if (isEnd) {
                        date = date.Add(TimeSpan.FromDays(1));
                    }
                    return new DateTimeOffset(date.Year, date.Month, date.Day, 0, 0, 0, TimeSpan.Zero);
                }
            }

            var item = new CpEvent {
                CalendarId = CalendarProviderCalendar.Id,
                Title = title,
                AllDay = isAllday,
                EventLocation = location,
                Description = comment,
                EventTimezone = isAllday ? TimeZoneInfo.Utc.Id : TimeZoneInfo.Local.Id,
            };

            // These three fields are set only on the exception path, which links the new event to
            // one instance of an existing recurring event.
            if (originalId.HasValue) {
                item.OriginalId = originalId.Value;
            }

            if (originalInstanceTime.HasValue) {
                item.OriginalInstanceTime = originalInstanceTime.Value;
            }

            if (originalIsAllday.HasValue) {
                item.OriginalAllDay = originalIsAllday.Value;
            }

            if (routineParameters.IsEnabled) {
                item.RecurrenceRule = RecurrenceRuleMapper.GetRecurrenceRule(routineParameters);
                // The first occurrence may fall after startsAt.Date, for example when the start
                // day is not one of the repeat weekdays. So the series start is moved to the first
                // valid date, keeping startsAt's time of day.
                var provider = routineParameters.GetRepeatSettings().ToDateProvider(startsAt.Date, RoutineFinishSettings.None);
                var first = provider.FirstValidDate?.Item1;
                if (first == null) {
                    Logger.Warn("繰り返しの初日が定まらない");
                    return null;
                }

                var startDate = first.Value;
                var start = startDate.Add(startsAt.TimeOfDay);

                item.Start = GetDateTimeOffset(start, false);
                item.End = null;
                // Recurring events store a duration instead of an end. For all-day events it
                // counts whole days inclusively, so start and end on the same date give one day.
                item.Duration = isAllday ? TimeSpan.FromDays(endsAt.Date - startsAt.Date + 1) : endsAt - startsAt;
            }
            else {
                item.Start = GetDateTimeOffset(startsAt, false);
                item.End = GetDateTimeOffset(endsAt, true);
            }

            repo.Insert(item);
            // Each reminder is inserted after the event because it needs the item.Id read after
            // repo.Insert.
            foreach (var margin in reminderMarginMinutes) {
                repo.Insert(CalendarProviderBridge.CreateReminder(item.Id, margin, isAllday));
            }

            // An exception is looked up by its original instance time, and any other event by its
            // start. Failing to find the event just inserted throws.
            var schedule = repo.GetSchedule(item.Id, item.OriginalInstanceTime ?? item.Start) ?? throw new InvalidOperationException("作成したはずの予定が見つからない");
            return new WritableCalendarProviderSchedule(schedule.Event, schedule.Instance, schedule.Event);
        }

        CalendarType IWritableCalendar.CalendarType => CalendarType.External;
        /// <summary>
        /// The repository is disposed, and any update scope closed, once the schedule has been
        /// created.
        /// </summary>
        IExternalSchedule IWritableExternalCalendar.CreateSchedule(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes) {
            using (var repo = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.CreateRepository())
            using (PlatformGarvivikApplication.Current.CalendarProviderCalendarService.ContentObserver?.BeginUpdate()) {
                return CreateSchedule(title, isAllday, startsAt, endsAt, location, comment, routineParameters, reminderMarginMinutes, repo);
            }
        }
    }
}
