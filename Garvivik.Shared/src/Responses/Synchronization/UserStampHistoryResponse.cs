using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized record of when a stamp was last used, as a UserDateTime; its id is exposed
    /// through IIdentifiable.
    /// </summary>
    public class UserStampHistoryResponse : SynchronizationResponseBase, IIdentifiable<UserStampHistoryId>
    {
        /// <summary>
        /// Explicit implementation: ObjectId is visible only through the interface and returns
        /// UserStampHistoryId.
        /// </summary>
        UserStampHistoryId IIdentifiable<UserStampHistoryId>.ObjectId => this.UserStampHistoryId;
        public UserStampHistoryId UserStampHistoryId { get; set; }
        public StampId StampId { get; set; }
        public UserDateTime LastUsedAt { get; set; }
    }
}
