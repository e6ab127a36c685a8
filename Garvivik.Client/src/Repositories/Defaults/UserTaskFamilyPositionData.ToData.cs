/*
 * Builds UserTaskFamilyPositionData from its realm object: a user's Position for a task, routine
 * or anomaly routine within a project.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserTaskFamilyPositionData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserTaskFamilyPositionData ToData([NotNull] this UserTaskFamilyPositionRealmObjectV1 realmObject)
        {
            // TaskFamilyId uses the same three-way AnyOfObjectId as TaskFamilyLabelData and is
            // paired with TaskFamilyType; the match between them is not checked. ProjectId is
            // required. Position is assigned unchanged.
            return new UserTaskFamilyPositionData
            {
                UserTaskFamilyPositionId = new ClientUserTaskFamilyPositionId(realmObject.UserTaskFamilyPositionId),
                UserId = new UserId(realmObject.UserId),
                ProjectId = new ClientProjectId(realmObject.ProjectId),
                Position = realmObject.Position,
                TaskFamilyType = (TaskFamilyType)realmObject.TaskFamilyType,
                TaskFamilyId = new AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId>(realmObject.TaskFamilyId),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
