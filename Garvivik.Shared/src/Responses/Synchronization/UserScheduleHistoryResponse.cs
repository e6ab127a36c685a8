using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized history record linking a schedule to its calendar; its id is exposed through
    /// IIdentifiable.
    /// </summary>
    public class UserScheduleHistoryResponse : SynchronizationResponseBase, IIdentifiable<UserScheduleHistoryId>
    {
        /// <summary>
        /// Explicit implementation: ObjectId is visible only through the interface and returns
        /// UserScheduleHistoryId.
        /// </summary>
        UserScheduleHistoryId IIdentifiable<UserScheduleHistoryId>.ObjectId => this.UserScheduleHistoryId;
        public UserScheduleHistoryId UserScheduleHistoryId { get; set; }
        public CalendarId CalendarId { get; set; }
        public ScheduleId ScheduleId { get; set; }
    }
}
