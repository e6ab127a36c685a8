/*
 * Builds TaskFamilyLabelData from a TaskFamilyLabelRealmObjectV1. It attaches a project label to a
 * task, a routine or an anomaly routine.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="TaskFamilyLabelData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static TaskFamilyLabelData ToData([NotNull] this TaskFamilyLabelRealmObjectV1 realmObject)
        {
            // TaskFamilyId is an AnyOfObjectId over ClientTaskId, ClientRoutineId and
            // ClientAnomalyRoutineId, placed next to TaskFamilyType. LabelType is cast to
            // ProjectLabelType. The stored label ID is always wrapped as
            // ClientProjectGlobalLabelDefinitionId, whatever LabelType holds.
            return new TaskFamilyLabelData
            {
                TaskFamilyLabelId = new ClientTaskFamilyLabelId(realmObject.TaskFamilyLabelId),
                TaskFamilyType = (TaskFamilyType)realmObject.TaskFamilyType,
                TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(realmObject.TaskFamilyId),
                LabelType = (ProjectLabelType)realmObject.LabelType,
                ProjectLabelDefinitionId = new ClientProjectGlobalLabelDefinitionId(realmObject.ProjectLabelDefinitionId),
                IsActive = realmObject.IsActive,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
