/*
 * Describes the task side of one anomaly routine: an optional project, calendar color, comment,
 * location and attachment set, required attributes and an active flag. Its only id is
 * AnomalyRoutineId.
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
    public class AnomalyTaskData : UserDataObjectBase
    {
        [NotNull]
        public ClientAnomalyRoutineId AnomalyRoutineId { get; set; }

        [NotNull]
        public bool IsActive { get; set; }

        /// <summary>
        /// ProjectId may be null here, unlike RoutineTaskData where it is required, so code reading
        /// this record must allow for a task with no project.
        /// </summary>
        public ClientProjectId? ProjectId { get; set; }

        public Color? CalendarColor { get; set; }

        [NotNull]
        public AnomalyTaskAttributes Attributes { get; set; }

        public string? Comment { get; set; }

        public string? Location { get; set; }

        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }

        public override string ToString()
        {
            // AnomalyScheduleData also prints AnomalyRoutineId, so only the type prefix separates
            // their strings for the same routine.
            return $"AnomalyTask({string.Join(", ", new object?[] { AnomalyRoutineId })})";
        }

        public AnomalyTaskData ShallowClone()
        {
            return (AnomalyTaskData)MemberwiseClone();
        }
    }
}
