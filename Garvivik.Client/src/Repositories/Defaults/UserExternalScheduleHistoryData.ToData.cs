/*
 * Turns a UserExternalScheduleHistoryRealmObjectV1 into UserExternalScheduleHistoryData. It ties a
 * user and an external calendar to a ScheduleIdentifier string.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserExternalScheduleHistoryData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserExternalScheduleHistoryData ToData([NotNull] this UserExternalScheduleHistoryRealmObjectV1 realmObject)
        {
            // ScheduleIdentifier stays a plain string, because no typed wrapper is applied to it.
            // CalendarType is cast to ExternalCalendarType, the same enum ExternalCalendarData
            // uses. ExternalCalendarId is required.
            return new UserExternalScheduleHistoryData
            {
                UserExternalScheduleHistoryId = new ClientUserExternalScheduleHistoryId(realmObject.UserExternalScheduleHistoryId),
                UserId = new UserId(realmObject.UserId),
                CalendarType = (ExternalCalendarType)realmObject.CalendarType,
                ExternalCalendarId = new ClientExternalCalendarId(realmObject.ExternalCalendarId),
                ScheduleIdentifier = realmObject.ScheduleIdentifier,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
