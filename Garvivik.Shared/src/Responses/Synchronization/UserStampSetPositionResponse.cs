using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized per-user placement of a stamp set: an integer position, a hidden flag and the
    /// client-side download time.
    /// </summary>
    public class UserStampSetPositionResponse : SynchronizationResponseBase, IIdentifiable<UserStampSetPositionId>
    {
        /// <summary>
        /// Explicit implementation: ObjectId is visible only through the interface and returns
        /// UserStampSetPositionId.
        /// </summary>
        UserStampSetPositionId IIdentifiable<UserStampSetPositionId>.ObjectId => this.UserStampSetPositionId;
        public UserStampSetPositionId UserStampSetPositionId { get; set; }
        public StampSetId StampSetId { get; set; }
        /// <summary>
        /// Plain int with no range check here; as a value type it is 0 when not set.
        /// </summary>
        public int Position { get; set; }
        public bool Hidden { get; set; }
        public JstClientDateTime DownloadedAt { get; set; }
    }
}
