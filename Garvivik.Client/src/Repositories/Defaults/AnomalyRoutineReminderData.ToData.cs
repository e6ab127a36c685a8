/*
 * Turns an AnomalyRoutineReminderRealmObjectV1 into an AnomalyRoutineReminderData. This is the
 * ToData overload chosen when the receiver is that realm type, and it links the reminder to a user
 * and an anomaly routine through typed IDs.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="AnomalyRoutineReminderData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static AnomalyRoutineReminderData ToData([NotNull] this AnomalyRoutineReminderRealmObjectV1 realmObject)
        {
            // The stored MarginMinutes int is not assigned raw; it goes through
            // RealmConvert.IntToMarginMinutes, so any range rule lives there. The reminder type is
            // a plain enum cast, so an unknown stored code still converts. ClientDeletedAt stays
            // null for rows without a deletion time.
            return new AnomalyRoutineReminderData
            {
                AnomalyRoutineReminderId = new ClientAnomalyRoutineReminderId(realmObject.AnomalyRoutineReminderId),
                UserId = new UserId(realmObject.UserId),
                AnomalyRoutineId = new ClientAnomalyRoutineId(realmObject.AnomalyRoutineId),
                AnomalyRoutineReminderType = (AnomalyRoutineReminderType)realmObject.AnomalyRoutineReminderType,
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
