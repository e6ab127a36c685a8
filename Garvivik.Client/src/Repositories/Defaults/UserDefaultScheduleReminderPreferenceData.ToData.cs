/*
 * Maps a UserDefaultScheduleReminderPreferenceRealmObjectV1 to its data type, a user's default
 * reminder margin for schedules.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserDefaultScheduleReminderPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserDefaultScheduleReminderPreferenceData ToData([NotNull] this UserDefaultScheduleReminderPreferenceRealmObjectV1 realmObject)
        {
            // Apart from the preference ID type, this matches the all-day default overload: UserId
            // is wrapped, and MarginMinutes goes through IntToMarginMinutes.
            return new UserDefaultScheduleReminderPreferenceData
            {
                UserDefaultScheduleReminderPreferenceId = new ClientUserDefaultScheduleReminderPreferenceId(realmObject.UserDefaultScheduleReminderPreferenceId),
                UserId = new UserId(realmObject.UserId),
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
