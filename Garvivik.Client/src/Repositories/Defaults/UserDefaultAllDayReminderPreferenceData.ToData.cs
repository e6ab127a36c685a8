/*
 * Builds UserDefaultAllDayReminderPreferenceData from its realm object: a user's default reminder
 * margin for all-day items.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserDefaultAllDayReminderPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserDefaultAllDayReminderPreferenceData ToData([NotNull] this UserDefaultAllDayReminderPreferenceRealmObjectV1 realmObject)
        {
            // MarginMinutes is the only setting, converted through IntToMarginMinutes as in the
            // schedule-default overload. The two overloads differ only in their preference ID
            // types.
            return new UserDefaultAllDayReminderPreferenceData
            {
                UserDefaultAllDayReminderPreferenceId = new ClientUserDefaultAllDayReminderPreferenceId(realmObject.UserDefaultAllDayReminderPreferenceId),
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
