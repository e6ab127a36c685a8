/*
 * Carries a daily reminder preference for one user client, keyed by DailyReminderPreferenceId,
 * with the owning UserClientId, enable flag, ringtone and margin each wrapped in RequestProperty.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class DailyReminderPreferenceRequest : SynchronizationRequestBase, IIdentifiable<DailyReminderPreferenceId>
    {
        public DailyReminderPreferenceId DailyReminderPreferenceId { get; set; }
        DailyReminderPreferenceId IIdentifiable<DailyReminderPreferenceId>.ObjectId => DailyReminderPreferenceId;
        public RequestProperty<UserClientId> UserClientId { get; set; }
        /// <summary>
        /// The flag is nullable inside the wrapper, so it can be true, false or null.
        /// </summary>
        public RequestProperty<bool?> IsEnabled { get; set; }
        public RequestProperty<string> Ringtone { get; set; }
        public RequestProperty<MarginMinutes> MarginMinutes { get; set; }
    }
}
