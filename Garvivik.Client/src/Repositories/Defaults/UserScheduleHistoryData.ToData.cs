/*
 * Maps a UserScheduleHistoryRealmObjectV1 to UserScheduleHistoryData, which links a user to a
 * schedule and its calendar.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserScheduleHistoryData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserScheduleHistoryData ToData([NotNull] this UserScheduleHistoryRealmObjectV1 realmObject)
        {
            // CalendarId and ScheduleId are both required and wrapped as typed IDs. No other
            // fields besides the client timestamps are mapped.
            return new UserScheduleHistoryData
            {
                UserScheduleHistoryId = new ClientUserScheduleHistoryId(realmObject.UserScheduleHistoryId),
                UserId = new UserId(realmObject.UserId),
                CalendarId = new ClientCalendarId(realmObject.CalendarId),
                ScheduleId = new ClientScheduleId(realmObject.ScheduleId),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
