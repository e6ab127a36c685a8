using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized position of a task, routine or anomaly routine within a project, with
    /// TaskFamilyType naming the family kind alongside the id.
    /// </summary>
    public class UserTaskFamilyPositionResponse : SynchronizationResponseBase, IIdentifiable<UserTaskFamilyPositionId>
    {
        /// <inheritdoc />
        UserTaskFamilyPositionId IIdentifiable<UserTaskFamilyPositionId>.ObjectId => this.UserTaskFamilyPositionId;

        /// <summary>
        /// Typed id returned through the explicit IIdentifiable ObjectId above.
        /// </summary>
        public UserTaskFamilyPositionId UserTaskFamilyPositionId { get; set; }

        public ProjectId ProjectId { get; set; }

        /// <summary>
        /// Plain int ordering value; 0 when not set.
        /// </summary>
        public int Position { get; set; }

        public TaskFamilyType TaskFamilyType { get; set; }

        /// <summary>
        /// Type parameters limit this id to TaskId, RoutineId or AnomalyRoutineId.
        /// </summary>
        public AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId> TaskFamilyId { get; set; }
    }
}
