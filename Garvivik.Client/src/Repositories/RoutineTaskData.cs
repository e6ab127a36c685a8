/*
 * Describes the task side of one routine: its required project and attributes, an optional
 * calendar color, comment, location and attachment set, and an active flag.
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
    public class RoutineTaskData : UserDataObjectBase
    {
        [NotNull]
        public ClientRoutineId RoutineId { get; set; }

        [NotNull]
        public bool IsActive { get; set; }

        /// <summary>
        /// ProjectId is declared non-nullable here, whereas AnomalyTaskData allows null, so a
        /// routine task is declared to always name a project.
        /// </summary>
        [NotNull]
        public ClientProjectId ProjectId { get; set; }

        [NotNull]
        public RoutineTaskAttributes Attributes { get; set; }

        public Color? CalendarColor { get; set; }

        public string? Comment { get; set; }

        public string? Location { get; set; }

        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }

        public override string ToString()
        {
            return $"RoutineTask({string.Join(", ", new object?[] { RoutineId })})";
        }

        public RoutineTaskData ShallowClone()
        {
            // Field-by-field copy: reassigning Comment on the copy leaves the original untouched,
            // but the Attributes object is the same instance in both.
            return (RoutineTaskData)MemberwiseClone();
        }
    }
}
