/*
 * Settable record of one user's default reminder margin for schedules, shaped like the all-day
 * preference but kept as a separate type with its own id.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Default reminder margin for new schedules of a user.
    /// </summary>
    public class UserDefaultScheduleReminderPreferenceData : UserDataObjectBase
    {
        [NotNull] public ClientUserDefaultScheduleReminderPreferenceId UserDefaultScheduleReminderPreferenceId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public MarginMinutes MarginMinutes { get; set; }

        public override string ToString() => $"UserDefaultScheduleReminderPreference({string.Join(", ", UserDefaultScheduleReminderPreferenceId)})";

        /// <summary>
        /// The copy shares any reference-typed members with the source, so a change inside such a
        /// value shows through both.
        /// </summary>
        public UserDefaultScheduleReminderPreferenceData ShallowClone() => (UserDefaultScheduleReminderPreferenceData)MemberwiseClone();
    }
}
