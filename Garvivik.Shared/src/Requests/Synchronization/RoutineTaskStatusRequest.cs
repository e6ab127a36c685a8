/*
 * Carries a task status tied to a routine and a RepeatOrder, keyed by its own RoutineTaskStatusId
 * rather than the RoutineId. IsActive, Status and StatusChangedAt are each wrapped in
 * RequestProperty.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class RoutineTaskStatusRequest : SynchronizationRequestBase, IIdentifiable<RoutineTaskStatusId>
    {
        public RoutineTaskStatusId RoutineTaskStatusId { get; set; }
        RoutineTaskStatusId IIdentifiable<RoutineTaskStatusId>.ObjectId => RoutineTaskStatusId;
        public RequestProperty<RoutineId> RoutineId { get; set; }
        public RequestProperty<RepeatOrder> RepeatOrder { get; set; }
        public RequestProperty<bool> IsActive { get; set; }
        public RequestProperty<TaskStatus> Status { get; set; }
        public RequestProperty<JstClientDateTime> StatusChangedAt { get; set; }
    }
}
