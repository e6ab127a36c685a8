/*
 * Carries the calendar-side details of one anomaly routine: optional calendar, color, comment,
 * location, stamp visibility and attachment set, plus required attributes and an active flag. It
 * has no id of its own and is tied to its routine only through AnomalyRoutineId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class AnomalyScheduleData : UserDataObjectBase
    {
        [NotNull]
        public ClientAnomalyRoutineId AnomalyRoutineId { get; set; }

        [NotNull]
        public bool IsActive { get; set; }

        /// <summary>
        /// CalendarId, Color and StampVisibility are nullable here, whereas RoutineScheduleData
        /// requires a CalendarId and a bool StampVisibility, so readers of this record must handle
        /// null.
        /// </summary>
        public ClientCalendarId? CalendarId { get; set; }

        public Color? Color { get; set; }

        public string? Comment { get; set; }

        public string? Location { get; set; }

        [NotNull]
        public AnomalyScheduleAttributes Attributes { get; set; }

        public bool? StampVisibility { get; set; }

        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }

        public override string ToString()
        {
            return $"AnomalySchedule({string.Join(", ", new object?[] { AnomalyRoutineId })})";
        }

        public AnomalyScheduleData ShallowClone()
        {
            return (AnomalyScheduleData)MemberwiseClone();
        }
    }
}
