/*
 * Sync request for one stamp set's entry in the user's list. It holds the stamp set id, an int
 * position, a hidden flag and a download time, each wrapped in RequestProperty. The key is its own
 * position id, not the stamp set id.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserStampSetPositionRequest : SynchronizationRequestBase, IIdentifiable<UserStampSetPositionId>
    {
        /// <summary>
        /// [PK]
        /// ユーザースタンプセット位置記憶ID
        /// </summary>
        public UserStampSetPositionId UserStampSetPositionId { get; set; }

        /// <summary>
        /// スタンプセットID
        /// </summary>
        public RequestProperty<StampSetId> StampSetId { get; set; }

        /// <summary>
        /// 位置
        /// </summary>
        public RequestProperty<int> Position { get; set; }

        /// <summary>
        /// 非表示
        /// </summary>
        public RequestProperty<bool> Hidden { get; set; }

        /// <summary>
        /// 最終取得日時
        /// </summary>
        public RequestProperty<JstClientDateTime> DownloadedAt { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// position id, so two rows for one stamp set stay apart.
        /// </summary>
        UserStampSetPositionId IIdentifiable<UserStampSetPositionId>.ObjectId => UserStampSetPositionId;
    }
}
