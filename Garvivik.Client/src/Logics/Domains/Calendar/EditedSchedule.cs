/*
 * Captures the fields of one schedule in a form ready to save. It is built either from the
 * editor's current state or from moving a stamped routine or anomaly item to another date. The
 * private constructor reduces both times of all-day schedules to their dates. RequireIndependent
 * is true for editor input; for stamp moves it is true only when the start date actually changes.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    internal class EditedSchedule
    {
        /// <summary>
        /// Carries only the id, name and attach time of a file already attached to a schedule.
        /// CopyToLocalStorage throws NotSupportedException.
        /// </summary>
        private sealed class InternalAttachmentFile : IAttachmentFile
        {
            public InternalAttachmentFile(AttachmentFile attachmentFile)
            {
                AttachmentFileId = attachmentFile.Id;
                Name = attachmentFile.Name;
                AttachedAt = attachmentFile.AttachedAt;
            }

            public ClientAttachmentFileId? AttachmentFileId { get; }
            public string Name { get; }
            public JstClientDateTime? AttachedAt { get; }

            public Task<AdditionalAttachmentFileInfo> CopyToLocalStorage()
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Only editor states whose calendar is a GarvivikCalendarInfo can be saved. Any other
        /// calendar throws. Only selected reminders are kept, as a sorted set of margins, and
        /// RequireIndependent is always true.
        /// </summary>
        public static EditedSchedule FromEditor(ScheduleEditStatus status)
        {
            if (status.Calendar.Value is GarvivikCalendarInfo l)
                return new EditedSchedule(status.Title.Value, l.Id, status.IsAllday.Value,
                    status.DateTimes.Value.StartsAt, status.DateTimes.Value.EndsAt,
                    status.Stamp.Value != null ? new EditedStamp(status.Stamp.Value) : null,
                    status.Label.Value?.Id,
                    status.Reminders.Value.Where(x => x.IsSelected).Select(x => x.MarginMinutes)
                        .ToImmutableSortedSet(), status.Routine.Value, status.Location.Value, status.Comment.Value,
                    status.AttachmentFiles.ToArray(), true);
            throw new System.InvalidOperationException();
        }

        public static EditedSchedule FromStampMoving(RoutineScheduleItem item, UserDate newDate,
            [NotNull] EditedStamp stamp)
        {
            // Only the start date is compared. Example: a 10:00–11:30 item on day D moved to D+2
            // starts at D+2 10:00 and ends 90 minutes later at D+2 11:30. When the date is
            // unchanged, the original term is kept exactly.
            var dateMoved = item.Term.StartsAt.Date != newDate;
            var startsAt = dateMoved ? newDate.Add(item.Term.StartsAt.TimeOfDay) : item.Term.StartsAt;
            var endsAt = dateMoved ? startsAt.Add(item.Term.EndsAt - item.Term.StartsAt) : item.Term.EndsAt;
            var routineParameters = item.GetRoutineParameters();
            // The routine parameters are shifted from the old start date to the new one only when
            // the date moved.
            if (dateMoved)
                routineParameters.Update(item.Term.StartsAt.Date, newDate);
            // Reminders and attachments are carried over from the item. The final argument makes
            // RequireIndependent equal to dateMoved.
            return new EditedSchedule(item.Title, item.GetCalendar().Id, item.IsAllday,
                startsAt, endsAt, stamp, item.GetLabel().Id, item.Reminders, routineParameters, item.Location,
                item.Comment, item.Images.Select(x => new InternalAttachmentFile(x)).ToArray(), dateMoved);
        }

        /// <summary>
        /// Same steps as the routine overload, applied to an anomaly schedule.
        /// </summary>
        public static EditedSchedule FromStampMoving(AnomalySchedule item, UserDate newDate,
            [NotNull] EditedStamp stamp)
        {
            var dateMoved = item.Term.StartsAt.Date != newDate;
            var startsAt = dateMoved ? newDate.Add(item.Term.StartsAt.TimeOfDay) : item.Term.StartsAt;
            var endsAt = dateMoved ? startsAt.Add(item.Term.EndsAt - item.Term.StartsAt) : item.Term.EndsAt;
            var routineParameters = item.GetRoutineParameters();
            if (dateMoved)
                routineParameters.Update(item.Term.StartsAt.Date, newDate);
            return new EditedSchedule(item.Title, item.GetCalendar().Id, item.IsAllday,
                startsAt, endsAt, stamp, item.GetLabel().Id, item.Reminders, routineParameters,
                item.Location,
                item.Comment, item.Images.Select(x => new InternalAttachmentFile(x)).ToArray(), dateMoved);
        }

        private EditedSchedule(string title, ClientCalendarId calendarId, bool isAllDay, UserDateTime startsAt,
            UserDateTime endsAt, EditedStamp stamp, ClientCalendarLabelDefinitionId? labelId,
            ImmutableSortedSet<MarginMinutes> reminders, [NotNull] RoutineParameters routine, string location, string comment,
            IReadOnlyList<IAttachmentFile> attachmentFiles, bool requireIndependent)
        {
            Title = title;
            CalendarId = calendarId;
            IsAllday = isAllDay;
            // For all-day schedules, StartsAt and EndsAt are reduced to their dates and converted
            // back to UserDateTime values, so any time of day passed in is dropped.
            StartsAt = isAllDay ? startsAt.Date.ToUserDateTime() : startsAt;
            EndsAt = isAllDay ? endsAt.Date.ToUserDateTime() : endsAt;
            Stamp = stamp;
            LabelId = labelId;
            Reminders = reminders;
            Routine = routine;
            Location = location;
            Comment = comment;
            AttachmentFiles = attachmentFiles;
            RequireIndependent = requireIndependent;
        }

        public string Title { get; }

        public ClientCalendarId CalendarId { get; }

        public bool IsAllday { get; }

        public UserDateTime StartsAt { get; }

        public UserDateTime EndsAt { get; }

        public EditedStamp Stamp { get; }

        public ClientCalendarLabelDefinitionId? LabelId { get; }

        public ImmutableSortedSet<MarginMinutes> Reminders { get; }

        [NotNull] public RoutineParameters Routine { get; }

        public string Location { get; }

        public string Comment { get; }

        public IReadOnlyList<IAttachmentFile> AttachmentFiles { get; }

        public bool RequireIndependent { get; }
    }
}
