/*
 * Sync request for where one task family sits within a project, as an int position. TaskFamilyId
 * holds one of three id kinds, a TaskId, RoutineId or AnomalyRoutineId, next to a TaskFamilyType
 * field.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserTaskFamilyPositionRequest : SynchronizationRequestBase, IIdentifiable<UserTaskFamilyPositionId>
    {
        /// <summary>
        /// [PK]
        /// ユーザーFamily表示順ID
        /// </summary>
        public UserTaskFamilyPositionId UserTaskFamilyPositionId { get; set; }

        /// <summary>
        /// プロジェクトID
        /// </summary>
        public RequestProperty<ProjectId> ProjectId { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public RequestProperty<int> Position { get; set; }

        /// <summary>
        /// ファミリー種別
        /// </summary>
        public RequestProperty<TaskFamilyType> TaskFamilyType { get; set; }

        /// <summary>
        /// ファミリーID
        /// </summary>
        public RequestProperty<AnyOfObjectId<TaskId, RoutineId, AnomalyRoutineId>> TaskFamilyId { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// position id, not the family id.
        /// </summary>
        UserTaskFamilyPositionId IIdentifiable<UserTaskFamilyPositionId>.ObjectId => UserTaskFamilyPositionId;
    }
}
