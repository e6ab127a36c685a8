/*
 * Maps a DailyReminderPreferenceRealmObjectV1 to DailyReminderPreferenceData: a reminder setting
 * with an enabled flag, ringtone and margin in minutes.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="DailyReminderPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static DailyReminderPreferenceData ToData([NotNull] this DailyReminderPreferenceRealmObjectV1 realmObject)
        {
            // Both UserId and UserClientId are wrapped, which ties the setting to a user and to a
            // client. MarginMinutes goes through IntToMarginMinutes. IsEnabled and Ringtone are
            // assigned as stored.
            return new DailyReminderPreferenceData
            {
                DailyReminderPreferenceId = new ClientDailyReminderPreferenceId(realmObject.DailyReminderPreferenceId),
                UserId = new UserId(realmObject.UserId),
                UserClientId = new UserClientId(realmObject.UserClientId),
                IsEnabled = realmObject.IsEnabled,
                Ringtone = realmObject.Ringtone,
                MarginMinutes = RealmConvert.IntToMarginMinutes(realmObject.MarginMinutes),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
