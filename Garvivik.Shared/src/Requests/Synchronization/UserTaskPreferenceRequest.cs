/*
 * Sync request for one task's settings. It holds the task id, a nullable Color inside its wrapper
 * and a plain bool star flag.
 */
using Garvivik.Shared.Media;
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserTaskPreferenceRequest : SynchronizationRequestBase, IIdentifiable<UserTaskPreferenceId>
    {
        /// <summary>
        /// [PK]
        /// ユーザータスク設定ID
        /// </summary>
        public UserTaskPreferenceId UserTaskPreferenceId { get; set; }

        /// <summary>
        /// タスクID
        /// </summary>
        public RequestProperty<TaskId> TaskId { get; set; }

        /// <summary>
        /// 色
        /// </summary>
        public RequestProperty<Color?> Color { get; set; }

        /// <summary>
        /// 重要
        /// </summary>
        public RequestProperty<bool> IsStarred { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// preference id, not the task id.
        /// </summary>
        UserTaskPreferenceId IIdentifiable<UserTaskPreferenceId>.ObjectId => UserTaskPreferenceId;
    }
}
