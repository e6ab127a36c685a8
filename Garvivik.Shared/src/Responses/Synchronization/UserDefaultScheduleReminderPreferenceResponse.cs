using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized default reminder preference holding a margin in minutes; it extends
    /// SynchronizationResponseBase and exposes its id through IIdentifiable.
    /// </summary>
    public class UserDefaultScheduleReminderPreferenceResponse : SynchronizationResponseBase, IIdentifiable<UserDefaultScheduleReminderPreferenceId>
    {
        /// <summary>
        /// Explicit implementation: ObjectId is visible only through the interface and returns
        /// UserDefaultScheduleReminderPreferenceId.
        /// </summary>
        UserDefaultScheduleReminderPreferenceId IIdentifiable<UserDefaultScheduleReminderPreferenceId>.ObjectId => this.UserDefaultScheduleReminderPreferenceId;
        public UserDefaultScheduleReminderPreferenceId UserDefaultScheduleReminderPreferenceId { get; set; }
        public MarginMinutes MarginMinutes { get; set; }
    }
}
