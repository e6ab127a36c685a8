/*
 * Links a project global label definition to one task-family item.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class TaskFamilyLabelResponse: SynchronizationResponseBase, IIdentifiable<TaskFamilyLabelId>
    {
        public TaskFamilyLabelId TaskFamilyLabelId { get; set; }
        public TaskFamilyType TaskFamilyType { get; set; }
        /// <summary>
        /// The union may hold a task, routine or anomaly routine id; TaskFamilyType and LabelType
        /// are carried alongside it.
        /// </summary>
        public AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId> TaskFamilyId { get; set; }
        public ProjectLabelType LabelType { get; set; }
        public ProjectGlobalLabelDefinitionId ProjectLabelDefinitionId { get; set; }
        public bool IsActive { get; set; }

        TaskFamilyLabelId IIdentifiable<TaskFamilyLabelId>.ObjectId => TaskFamilyLabelId;
    }
}
