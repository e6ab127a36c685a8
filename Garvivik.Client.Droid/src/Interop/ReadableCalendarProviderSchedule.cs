/*
 * Adapts one calendar-provider event instance to the app's schedule and external-item interfaces.
 * Each object holds the event, the specific instance with its begin and end, and the root event.
 * Times come from the instance, text and the all-day flag from the event, and recurrence from the
 * root event. Reminders, recurrence parameters and the sortable calendar are computed on first
 * read and cached, and the calendar is looked up through the platform calendar service.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Interop {
    public class ReadableCalendarProviderSchedule : IExternalSchedule, ISchedule, ICalendarItem, IExternalItem {
        private RoutineParameters? _routineParameters;
        private ImmutableSortedSet<MarginMinutes>? _reminderMarginMinutes;
        private ISortableExternalCalendar? _sortableCalendar;

        protected CpEvent CalendarProviderEvent { [NotNull] get; }
        protected CpInstance CalendarProviderInstance { [NotNull] get; }
        protected CpEvent RootCalendarProviderEvent { [NotNull] get; }

        public CalendarProviderEventIdentifier Identifier => CalendarProviderEvent.Id;
        public CalendarProviderInstanceIdentifier InstanceIdentifier => CalendarProviderInstance.Id;
        /// <summary>
        /// Built from the calendar's account type, account name and display name plus the event
        /// start in Unix milliseconds, joined by '!', rather than from provider ids.
        /// </summary>
        public string HistoryIdentifier => $"{CalendarProviderEvent.AccountType}!{CalendarProviderEvent.AccountName}!{CalendarProviderEvent.CalendarDisplayName}!{CalendarProviderEvent.Start.ToUnixTimeMilliseconds()}";

        /// <summary>
        /// A null calendar falls back to the shared fallback instance; a calendar that is found
        /// must implement ISortableExternalCalendar, or the cast throws.
        /// </summary>
        public ISortableExternalCalendar SortableCalendar => _sortableCalendar ??= (ISortableExternalCalendar)GetCalendar() ?? FallbackSortableExternalCalendar.Instance;

        public ScheduleTermBase Term {
            get {
                if (IsAllday) {
                    // All-day bounds take the date part of each offset's own clock time, with no
                    // conversion to local time.
                    var begin = CalendarProviderInstance.Begin.DateTime.Date;
                    var end = CalendarProviderInstance.End.DateTime.Date;
                    //保険。おかしな値でも正しい値にする。
                    if (begin > end) {
                        var temp = end;
                        end = begin;
                        begin = temp;
                    }
                    // （End側のTimeが0:00だったら前日に寄せるだけ）
                    if (begin.Date.Day != end.Date.Day) {
                        // end is already midnight here, so one tick back lands on the last instant
                        // of the previous day. For example, an all-day event stored as day 3 00:00
                        // to day 4 00:00 becomes the term day 3 to day 3.
                        end = end.Date.AddTicks(-1);
                    }

                    return new AlldayScheduleTerm(new UserDateTime(begin).Date, new UserDateTime(end).Date);
                }
                else {
                    // Timed events are converted to local time before the term is built.
                    var startsAt = new UserDateTime(CalendarProviderInstance.Begin.LocalDateTime);
                    var endsAt = new UserDateTime(CalendarProviderInstance.End.LocalDateTime);
                    //保険。おかしな値でも正しい値にする。
                    if (startsAt > endsAt) {
                        (startsAt, endsAt) = (endsAt, startsAt);
                    }

                    return new ScheduleTerm(startsAt, endsAt);
                }
            }
        }

        public string Title => CalendarProviderEvent.Title;
        public string Comment => CalendarProviderEvent.Description;
        public string Location => CalendarProviderEvent.EventLocation;
        public bool IsAllday => CalendarProviderEvent.AllDay;
        public IReadOnlyList<AttachmentFile> Images => Array.Empty<AttachmentFile>();
        /// <summary>
        /// Keyed by the instance id, so each occurrence of a recurring event gets its own key.
        /// </summary>
        public ExternalItemKey Key => new ExternalItemKey(ExternalCalendarType.Android, InstanceIdentifier.ToString());

        public ImmutableSortedSet<MarginMinutes> Reminders => _reminderMarginMinutes ??= GetReminderMarginMinutes(CalendarProviderEvent);
        public bool HasReminder => Reminders.Any();
        /// <summary>
        /// Recurrence is read from the root event, not from this instance's event.
        /// </summary>
        public RoutineParameters RoutineParameters => _routineParameters ??= RecurrenceRuleMapper.GetRoutineParameters(RootCalendarProviderEvent);
        public bool IsRoutine => RoutineParameters.IsEnabled;
        RoutineParameters IExternalItem.GetRoutineParameters() => RoutineParameters;

        public virtual CalendarProviderCalendarInfo GetCalendar() => PlatformGarvivikApplication.Current.CalendarProviderCalendarService.Calendars.GetCalendarOrDefault(CalendarProviderEvent.CalendarId);
        IReadableExternalCalendar? IExternalItem.GetCalendar() => GetCalendar();
        ICalendarItemSource<ClientExternalCalendarId>? IExternalItem.GetSource() => GetCalendar();

        public Color GetColor() {
            var calendarProviderCalendarInfo = GetCalendar();
            // The event's own color is used only for Google-account calendars when the event sets
            // one. Otherwise the calendar color is used, and the default inbox color if no
            // calendar is found.
            if (calendarProviderCalendarInfo?.IsGoogleAccount == true && CalendarProviderEvent.EventColor.HasValue) {
                return new Color(CalendarProviderEvent.EventColor.Value);
            }
            else {
                return calendarProviderCalendarInfo?.Color ?? DefaultValues.CalendarLabelDefinition.InboxCategoryColor;
            }
        }

        UserTerm ICalendarItem.CalendarTerm => Term.Dates;

        public ReadableCalendarProviderSchedule([NotNull] CpEvent cpEvent, [NotNull] CpInstance cpInstance, [NotNull] CpEvent rootEvent) {
            CalendarProviderEvent = cpEvent;
            CalendarProviderInstance = cpInstance;
            RootCalendarProviderEvent = rootEvent;
        }

        /// <summary>
        /// Opens a repository on each call and collects the event's reminders into a sorted set, so
        /// equal margins collapse into one.
        /// </summary>
        private static ImmutableSortedSet<MarginMinutes> GetReminderMarginMinutes([NotNull] CpEvent cpEvent) {
            var margins = new SortedSet<MarginMinutes>();
            using (var repository = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.CreateRepository()) {
                var cpReminders = repository.GetReminders(cpEvent.Id);
                foreach (var cpReminder in cpReminders) {
                    // 指定したイベントの「時間」通知
                    if (cpReminder.Minutes != -1) {
                        var minutes = cpReminder.Minutes;
                        // For all-day events, one day of minutes is added: a 540-minute reminder
                        // becomes a 1980-minute margin.
                        if (cpEvent.AllDay) {
                            minutes += 60 * 24;
                        }
                        margins.Add(new MarginMinutes(minutes));
                    }
                }
            }

            return margins.ToImmutableSortedSet();
        }

        /// <summary>
        /// Resets the cached reminders and recurrence parameters so they are recomputed on the next
        /// read; the cached sortable calendar is kept.
        /// </summary>
        protected void ClearCachedProperties() {
            _reminderMarginMinutes = null;
            _routineParameters = null;
        }

        string ISchedule.GetKeyString() => $"ExternalSchedule:{Key.Type}:{Key.Identifier}";
    }
}
