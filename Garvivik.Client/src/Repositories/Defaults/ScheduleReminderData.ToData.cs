/*
 * Maps a ScheduleReminderRealmObjectV1 to ScheduleReminderData: a user's reminder on one schedule,
 * with a margin in minutes.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ScheduleReminderData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ScheduleReminderData ToData([NotNull] this ScheduleReminderRealmObjectV1 realmObject)
        {
            // Unlike the routine and task reminder overloads, there is no reminder-type member
            // here. Besides the IDs, only MarginMinutes is mapped, through IntToMarginMinutes.
            return new ScheduleReminderData
            {
                ScheduleReminderId = new ClientScheduleReminderId(realmObject.ScheduleReminderId),
                UserId = new UserId(realmObject.UserId),
                ScheduleId = new ClientScheduleId(realmObject.ScheduleId),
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
