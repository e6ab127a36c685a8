/*
 * Carries one routine task status as a mutable record on UserDataObjectBase. It links a routine, a
 * repeat order, an active flag and a status with the time that status changed.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class RoutineTaskStatusData : UserDataObjectBase
    {
        [NotNull] public ClientRoutineTaskStatusId RoutineTaskStatusId { get; set; }
        [NotNull] public ClientRoutineId RoutineId { get; set; }
        [NotNull] public Garvivik.Shared.RepeatOrder RepeatOrder { get; set; }
        [NotNull] public bool IsActive { get; set; }
        [NotNull] public Garvivik.Shared.TaskStatus Status { get; set; }
        [NotNull] public Garvivik.Shared.JstClientDateTime StatusChangedAt { get; set; }

        public override string ToString() => $"RoutineTaskStatus({string.Join(", ", RoutineTaskStatusId)})";

        /// <summary>
        /// MemberwiseClone copies every field, so any object the fields refer to is shared between
        /// the clone and the source.
        /// </summary>
        public RoutineTaskStatusData ShallowClone() => (RoutineTaskStatusData)MemberwiseClone();
    }
}
