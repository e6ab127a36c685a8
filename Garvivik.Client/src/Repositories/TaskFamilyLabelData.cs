/*
 * Links a project label definition, together with its label type, to a task family id, and carries
 * an active flag and its own label id.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class TaskFamilyLabelData : UserDataObjectBase
    {
        [NotNull] public ClientTaskFamilyLabelId TaskFamilyLabelId { get; set; }
        [NotNull] public TaskFamilyType TaskFamilyType { get; set; }
        /// <summary>
        /// Typed over ClientTaskId, ClientRoutineId and ClientAnomalyRoutineId, so it can hold any
        /// one of the three.
        /// </summary>
        [NotNull] public AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> TaskFamilyId { get; set; }
        [NotNull] public ProjectLabelType LabelType { get; set; }
        [NotNull] public ClientProjectGlobalLabelDefinitionId ProjectLabelDefinitionId { get; set; }
        [NotNull] public bool IsActive { get; set; }

        public override string ToString() => $"TaskFamilyLabel({string.Join(", ", TaskFamilyLabelId)})";

        public TaskFamilyLabelData ShallowClone() => (TaskFamilyLabelData)MemberwiseClone();
    }
}
