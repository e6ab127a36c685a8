/*
 * Turns a ScheduleStampRealmObjectV1 into ScheduleStampData, a stamp placed on a schedule at
 * PositionX and PositionY.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ScheduleStampData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ScheduleStampData ToData([NotNull] this ScheduleStampRealmObjectV1 realmObject)
        {
            // Both ScheduleId and CalendarId are wrapped, so the stamp data carries the calendar
            // ID beside the schedule ID. PlacedAt is required. ClientDeletedAt is the only
            // nullable timestamp.
            return new ScheduleStampData
            {
                ScheduleId = new ClientScheduleId(realmObject.ScheduleId),
                CalendarId = new ClientCalendarId(realmObject.CalendarId),
                StampId = new StampId(realmObject.StampId),
                PositionX = realmObject.PositionX,
                PositionY = realmObject.PositionY,
                PlacedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.PlacedAt),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
