/*
 * Sync request for one stamp-use history row. Its last-use time is a UserDateTime, not the
 * JstClientDateTime used elsewhere.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserStampHistoryRequest : SynchronizationRequestBase, IIdentifiable<UserStampHistoryId>
    {
        /// <summary>
        /// [PK]
        /// ユーザースタンプ利用履歴ID
        /// </summary>
        public UserStampHistoryId UserStampHistoryId { get; set; }

        /// <summary>
        /// スタンプID
        /// </summary>
        public RequestProperty<StampId> StampId { get; set; }

        /// <summary>
        /// 最終利用日時
        /// </summary>
        public RequestProperty<UserDateTime> LastUsedAt { get; set; }

        /// <summary>
        /// Explicit implementation; ObjectId is reached only through the interface and returns the
        /// history id.
        /// </summary>
        UserStampHistoryId IIdentifiable<UserStampHistoryId>.ObjectId => UserStampHistoryId;
    }
}
