/*
 * Settable record of one user's default reminder margin for all-day schedules, with a label that
 * shows only the id and a one-level copy.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Default reminder margin for all-day schedules of a user.
    /// </summary>
    public class UserDefaultAllDayReminderPreferenceData : UserDataObjectBase
    {
        [NotNull] public ClientUserDefaultAllDayReminderPreferenceId UserDefaultAllDayReminderPreferenceId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        /// <summary>
        /// The margin is held as a MarginMinutes value rather than a raw int, so its unit and range
        /// rules come from that type.
        /// </summary>
        [NotNull] public MarginMinutes MarginMinutes { get; set; }

        public override string ToString() => $"UserDefaultAllDayReminderPreference({string.Join(", ", UserDefaultAllDayReminderPreferenceId)})";

        public UserDefaultAllDayReminderPreferenceData ShallowClone() => (UserDefaultAllDayReminderPreferenceData)MemberwiseClone();
    }
}
