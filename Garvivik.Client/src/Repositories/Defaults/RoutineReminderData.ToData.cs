/*
 * Maps a RoutineReminderRealmObjectV1 to RoutineReminderData: a user's reminder on a routine, with
 * a reminder type and a margin in minutes.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="RoutineReminderData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static RoutineReminderData ToData([NotNull] this RoutineReminderRealmObjectV1 realmObject)
        {
            // This matches the AnomalyRoutineReminder overload but references a ClientRoutineId
            // instead. MarginMinutes is converted by IntToMarginMinutes, and RoutineReminderType
            // is cast without validation. ClientDeletedAt is null unless set.
            return new RoutineReminderData
            {
                RoutineReminderId = new ClientRoutineReminderId(realmObject.RoutineReminderId),
                UserId = new UserId(realmObject.UserId),
                RoutineId = new ClientRoutineId(realmObject.RoutineId),
                RoutineReminderType = (RoutineReminderType)realmObject.RoutineReminderType,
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
