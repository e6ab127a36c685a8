/*
 * Represents a schedule from a read-only calendar as an ISchedule and calendar item, copying its
 * fields from a master response at construction. Interface members with no source data, such as
 * location, comment, reminders and images, return empty values. Lookups use the master
 * repository's maps, keyed by schedule id or by calendar id and date. The colour comes from the
 * calendar set's read-only calendar sources.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using Garvivik.Shared.Responses;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public partial class ReadOnlySchedule : ISchedule, ICalendarItem
    {
        public ReadOnlyScheduleId Id { get; }
        public ReadOnlyCalendarId ReadOnlyCalendarId { get; }
        public UserDateTime StartsAt { get; }
        public UserDateTime EndsAt { get; }
        public bool IsAllday { get; }
        public string Title { get; }
        string ISchedule.Location => "";
        bool ISchedule.IsAllday => IsAllday;
        string ISchedule.Comment => "";
        ImmutableSortedSet<MarginMinutes> ISchedule.Reminders => ImmutableSortedSet<MarginMinutes>.Empty;
        bool ISchedule.HasReminder => false;
        /// <summary>
        /// The term is rebuilt on each access. All-day items keep only the dates, and other items
        /// keep the full start and end times.
        /// </summary>
        public ScheduleTermBase Term => IsAllday
                                            ? (ScheduleTermBase)new AlldayScheduleTerm(StartsAt.Date, EndsAt.Date)
                                            : new ScheduleTerm(StartsAt, EndsAt);
        IReadOnlyList<AttachmentFile> ISchedule.Images => System.Array.Empty<AttachmentFile>();
        /// <summary>
        /// The span runs from the start date to the end date. For example, 23:00 on day 1 to 01:00
        /// on day 2 covers both days.
        /// </summary>
        UserTerm ICalendarItem.CalendarTerm => new UserTerm(StartsAt.Date, EndsAt.Date);

        public ReadOnlySchedule([NotNull] ReadOnlyScheduleMasterResponse master)
        {
            Id = master.ReadOnlyScheduleId;
            ReadOnlyCalendarId = master.ReadOnlyCalendarId;
            StartsAt = master.StartsAt;
            EndsAt = master.EndsAt;
            IsAllday = master.IsAllDay;
            Title = master.Title;
        }

        public GarvivikReadOnlyCalendarInfo GetCalendar() => GarvivikApplication.Current.Calendar.CalendarSetItems
                                                                                .GetSources<ReadOnlyCalendarId, GarvivikReadOnlyCalendarInfo>()[
                                                                                     ReadOnlyCalendarId];
        public Color GetColor() => GetCalendar().Color;
        /// <summary>
        /// The id is padded to 19 digits with leading zeros, so 42 becomes
        /// "ReadOnlySchedule:0000000000000000042", which keeps the key strings the same length.
        /// </summary>
        string ISchedule.GetKeyString() => $"ReadOnlySchedule:{ReadOnlyScheduleId.UnsafeGetValue(Id):0000000000000000000}";

        [CanBeNull]
        public static ReadOnlySchedule GetOrNull(ReadOnlyScheduleId scheduleId)
        {
            // Returns null when the master map has no entry for scheduleId.
            var master = GarvivikApplication.Current.Repositories.Master.ReadOnlySchedulesById.Value.GetValueOrDefault(
                scheduleId);
            if (master == null) return null;

            return new ReadOnlySchedule(master);
        }

        internal static IReadOnlyList<ReadOnlySchedule> GetMany(UserDate from, UserDate to,
                                                                [NotNull] [ItemNotNull]
                                                                IReadOnlyCollection<ReadOnlyCalendarId> calendarIds)
        {
            // ToArray runs the lazy query once here, so the repository lookups do not repeat each
            // time the result is enumerated.
            return GetManyCore(from, to, calendarIds).ToArray();
        }

        private static IEnumerable<ReadOnlySchedule> GetManyCore(UserDate from, UserDate to,
                                                                 IReadOnlyCollection<ReadOnlyCalendarId> calendarIds)
        {
            // Each calendar is paired with each item of the term and looked up under (calendarId,
            // date). A master entry stored under several dates in the range is yielded once per
            // date, because nothing removes duplicates.
            var term = new UserTerm(from, to);
            return calendarIds
                   .SelectMany(calendarId => term
                                             .SelectMany(date => GarvivikApplication.Current.Repositories.Master
                                                                     .ReadOnlySchedulesByCalendarIdAndDate.Value[
                                                                         (calendarId, date)]))
                   .Select(x => new ReadOnlySchedule(x));
        }

        internal static IReadOnlyList<ReadOnlySchedule> GetAll(ReadOnlyCalendarId calendarId)
        {
            // Scans every group in the map and keeps those whose key's first element is
            // calendarId, whatever the date.
            return GarvivikApplication.Current.Repositories.Master
                                      .ReadOnlySchedulesByCalendarIdAndDate.Value
                                      .Where(g => g.Key.Item1.Equals(calendarId))
                                      .SelectMany(
                                           g => g.Select(x => new ReadOnlySchedule(x)))
                                      .ToArray();
        }
    }
}
