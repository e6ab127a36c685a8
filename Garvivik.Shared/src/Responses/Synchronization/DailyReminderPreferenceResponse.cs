/*
 * Carries a daily reminder preference tied to one user client, with a ringtone string and a
 * margin.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class DailyReminderPreferenceResponse: SynchronizationResponseBase, IIdentifiable<DailyReminderPreferenceId>
    {
        public DailyReminderPreferenceId DailyReminderPreferenceId { get; set; }
        public UserClientId UserClientId { get; set; }
        /// <summary>
        /// IsEnabled is nullable, so the flag may be absent rather than false.
        /// </summary>
        public bool? IsEnabled { get; set; }
        public string Ringtone { get; set; }
        public MarginMinutes MarginMinutes { get; set; }

        DailyReminderPreferenceId IIdentifiable<DailyReminderPreferenceId>.ObjectId => DailyReminderPreferenceId;
    }
}
