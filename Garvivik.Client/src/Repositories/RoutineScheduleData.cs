/*
 * Holds a routine's calendar details: a required calendar, optional color, comment, location and
 * attachment set, required attributes, stamp visibility and an active flag. RoutineId is its only
 * id.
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
    public class RoutineScheduleData : UserDataObjectBase
    {
        [NotNull]
        public ClientRoutineId RoutineId { get; set; }

        [NotNull]
        public bool IsActive { get; set; }

        /// <summary>
        /// CalendarId and StampVisibility are required here, where AnomalyScheduleData declares
        /// them nullable; the bool StampVisibility reads false until assigned.
        /// </summary>
        [NotNull]
        public ClientCalendarId CalendarId { get; set; }

        public Color? Color { get; set; }

        public string? Comment { get; set; }

        public string? Location { get; set; }

        [NotNull]
        public RoutineScheduleAttributes Attributes { get; set; }

        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }

        [NotNull]
        public bool StampVisibility { get; set; }

        public override string ToString()
        {
            return $"RoutineSchedule({string.Join(", ", new object?[] { RoutineId })})";
        }

        public RoutineScheduleData ShallowClone()
        {
            return (RoutineScheduleData)MemberwiseClone();
        }
    }
}
