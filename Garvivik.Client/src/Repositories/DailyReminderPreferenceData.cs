/*
 * Holds one daily reminder setting for a user on a given UserClientId: whether it is enabled, an
 * optional ringtone and a MarginMinutes value.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class DailyReminderPreferenceData : UserDataObjectBase
    {
        [NotNull]
        public ClientDailyReminderPreferenceId DailyReminderPreferenceId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public UserClientId UserClientId { get; set; }

        /// <summary>
        /// IsEnabled and Ringtone are nullable, so a record can exist with neither decided; readers
        /// must choose their own handling of null.
        /// </summary>
        public bool? IsEnabled { get; set; }

        public string? Ringtone { get; set; }

        [NotNull]
        public MarginMinutes MarginMinutes { get; set; }

        public override string ToString()
        {
            return $"DailyReminderPreference({string.Join(", ", new object?[] { DailyReminderPreferenceId })})";
        }

        public DailyReminderPreferenceData ShallowClone()
        {
            return (DailyReminderPreferenceData)MemberwiseClone();
        }
    }
}
