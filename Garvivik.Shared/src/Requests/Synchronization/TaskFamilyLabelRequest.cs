/*
 * Attaches a project label to a task, a routine or an anomaly routine, keyed by TaskFamilyLabelId
 * and carrying a label type and an active flag.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class TaskFamilyLabelRequest : SynchronizationRequestBase, IIdentifiable<TaskFamilyLabelId>
    {
        public TaskFamilyLabelId TaskFamilyLabelId { get; set; }
        TaskFamilyLabelId IIdentifiable<TaskFamilyLabelId>.ObjectId => TaskFamilyLabelId;
        public RequestProperty<TaskFamilyType> TaskFamilyType { get; set; }
        /// <summary>
        /// Holds a TaskId, a RoutineId or an AnomalyRoutineId, and TaskFamilyType is sent beside
        /// it.
        /// </summary>
        public RequestProperty<AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>> TaskFamilyId { get; set; }
        public RequestProperty<ProjectLabelType> LabelType { get; set; }
        /// <summary>
        /// The property is typed as ProjectGlobalLabelDefinitionId, despite its shorter name.
        /// </summary>
        public RequestProperty<ProjectGlobalLabelDefinitionId> ProjectLabelDefinitionId { get; set; }
        public RequestProperty<bool> IsActive { get; set; }
    }
}
