/*
 * Synchronized preference that holds the default reminder margin in minutes for all-day items,
 * identified by its own preference id.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Default reminder margin used for all-day items.
    /// </summary>
    public class UserDefaultAllDayReminderPreferenceResponse: SynchronizationResponseBase, IIdentifiable<UserDefaultAllDayReminderPreferenceId>
    {
        public UserDefaultAllDayReminderPreferenceId UserDefaultAllDayReminderPreferenceId { get; set; }
        public MarginMinutes MarginMinutes { get; set; }

        /// <summary>
        /// Unlike DailyReminderPreferenceResponse, it has no UserClientId or other owner field,
        /// only its id and the margin.
        /// </summary>
        UserDefaultAllDayReminderPreferenceId IIdentifiable<UserDefaultAllDayReminderPreferenceId>.ObjectId => UserDefaultAllDayReminderPreferenceId;
    }
}
