/*
 * Extension and helper methods shared by the schedule and task editors. They check whether a term
 * falls on one day, map a writable calendar to a two-kind calendar id, and convert between
 * reminder selections and sorted margin sets. They also chain logic results, build ordered
 * attachment lists and copy state between the two editor kinds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains
{
    public static class EditorHelper
    {
        public static bool IsSameDay(this EditorScheduleTerm dateTimes) => dateTimes.StartsAt.Date == dateTimes.EndsAt.Date;
        /// <summary>
        /// A task term with either end missing is not treated as the same day, so this returns
        /// false instead of comparing partial values.
        /// </summary>
        public static bool IsSameDay(this TaskTerm dateTimes) =>
            dateTimes.StartsAt is { } start && dateTimes.EndsAt is { } end && start.Date == end.Date;

        /// <summary>
        /// Returns null for any calendar that is neither a Garvivik calendar nor a writable
        /// external one, so callers must handle a missing id.
        /// </summary>
        public static AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>? GetCalendarIdOrNull(this IWritableCalendar calendar) {
            switch (calendar) {
                case GarvivikCalendarInfo garvivikCalendarInfo:
                    return new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(garvivikCalendarInfo.Id);
                case IWritableExternalCalendar externalCalendar:
                    return new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(externalCalendar.Id);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only checked selections survive, and the sorted set drops duplicates. For example,
        /// checked margins of 10, 30 and 10 yield a set holding 10 and 30 once each.
        /// </summary>
        public static ImmutableSortedSet<MarginMinutes> ToMarginMinutes(this IEnumerable<ReminderSelection> source) =>
            ImmutableSortedSet.ToImmutableSortedSet(source.Where(x => x.IsSelected).Select(x => x.MarginMinutes));

        public static ImmutableSortedSet<ReminderSelection> ToReminderSelections(this IEnumerable<MarginMinutes> source) =>
            ImmutableSortedSet.ToImmutableSortedSet(source.Select(x => new ReminderSelection(x, true)));


        /// <summary>
        /// Runs logic only when result succeeded. A failed result passes through unchanged, so a
        /// chain of these calls stops at the first failure.
        /// </summary>
        [MustUseReturnValue]
        public static LogicResult IfSucceeded([NotNull]this LogicResult result, [NotNull] Func<LogicResult> logic) =>
            result.IsSucceeded ? logic() : result;

        /// <summary>
        /// Items are sorted with AttachmentFilePositionComparer after the factory runs, so the
        /// order of attachmentFiles does not carry into the returned list.
        /// </summary>
        public static IList<IAttachmentFile> Convert([InstantHandle]this Func<AttachmentFileListItem, IAttachmentFile> factory, IReadOnlyCollection<AttachmentFile> attachmentFiles) =>
            attachmentFiles
                .Select(x => factory(x.ToAttachmentFileListItem()))
                .OrderBy(x => x, AttachmentFilePositionComparer.Default)
                .ToList();

        public static void CopyStatus(ScheduleEditor from, TaskEditor to) {
            to.CopyFrom(from);
        }
        public static void CopyStatus(TaskEditor from, ScheduleEditor to) {
            to.CopyFrom(from);
        }
    }
}
