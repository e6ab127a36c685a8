/*
 * Records a task status for a routine at a given RepeatOrder, with an active flag and the client
 * time the status changed.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class RoutineTaskStatusResponse: SynchronizationResponseBase, IIdentifiable<RoutineTaskStatusId>
    {
        public RoutineTaskStatusId RoutineTaskStatusId { get; set; }

        public RoutineId RoutineId { get; set; }

        public RepeatOrder RepeatOrder { get; set; }

        public bool IsActive { get; set; }

        public TaskStatus Status { get; set; }

        public JstClientDateTime StatusChangedAt { get; set; }

        RoutineTaskStatusId IIdentifiable<RoutineTaskStatusId>.ObjectId => RoutineTaskStatusId;
    }
}
