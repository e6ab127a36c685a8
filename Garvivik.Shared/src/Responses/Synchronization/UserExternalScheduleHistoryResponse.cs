using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized history record of an external schedule, identified by calendar type, external
    /// calendar id and a schedule identifier string; its id is exposed through IIdentifiable.
    /// </summary>
    public class UserExternalScheduleHistoryResponse : SynchronizationResponseBase, IIdentifiable<UserExternalScheduleHistoryId>
    {
        /// <summary>
        /// Explicit implementation: ObjectId is visible only through the interface and returns
        /// UserExternalScheduleHistoryId.
        /// </summary>
        UserExternalScheduleHistoryId IIdentifiable<UserExternalScheduleHistoryId>.ObjectId => this.UserExternalScheduleHistoryId;
        public UserExternalScheduleHistoryId UserExternalScheduleHistoryId { get; set; }
        public ExternalCalendarType CalendarType { get; set; }
        public ExternalCalendarId ExternalCalendarId { get; set; }
        /// <summary>
        /// Plain string, not a typed id like the fields above it.
        /// </summary>
        public string ScheduleIdentifier { get; set; }
    }
}
