/*
 * Converts a RoutineRealmObjectV1 into RoutineData. It holds the title, optional start and end
 * times, all-day flag, time zone and the repeat settings. Those settings are the interval, a
 * repeat type with two parameters, a start date, and a finish type with a repeat count and an
 * optional end date.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="RoutineData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static RoutineData ToData([NotNull] this RoutineRealmObjectV1 realmObject)
        {
            // StartTime and EndTime are ints converted by IntToUserTime only when present, so a
            // row can leave both null. RepeatStartsOn is a required date, while RepeatEndsOn is
            // nullable and maps to null when unset. FinishType, RepeatCount and RepeatEndsOn are
            // all assigned independently, and this method does not enforce which one FinishType
            // implies. Interval, RepeatParameter1, RepeatParameter2 and TimeZone are assigned as
            // stored.
            return new RoutineData
            {
                RoutineId = new ClientRoutineId(realmObject.RoutineId),
                CreatorUserId = new UserId(realmObject.CreatorUserId),
                RoutineType = (RoutineType)realmObject.RoutineType,
                Title = realmObject.Title,
                StartTime = realmObject.StartTime is { } startTime5
                    ? RealmConvert.IntToUserTime(startTime5)
                    : (UserTime?)null,
                EndTime = realmObject.EndTime is { } endTime6
                    ? RealmConvert.IntToUserTime(endTime6)
                    : (UserTime?)null,
                IsAllDay = realmObject.IsAllDay,
                TimeZone = realmObject.TimeZone,
                Attributes = (RoutineAttributes)realmObject.Attributes,
                Interval = realmObject.Interval,
                RepeatType = (RepeatType)realmObject.RepeatType,
                RepeatParameter1 = realmObject.RepeatParameter1,
                RepeatParameter2 = realmObject.RepeatParameter2,
                RepeatStartsOn = RealmConvert.DateTimeOffsetToUserDate(realmObject.RepeatStartsOn),
                FinishType = (RepeatFinishType)realmObject.FinishType,
                RepeatCount = realmObject.RepeatCount,
                RepeatEndsOn = realmObject.RepeatEndsOn is { } repeatEndsOn7
                    ? RealmConvert.DateTimeOffsetToUserDate(repeatEndsOn7)
                    : (UserDate?)null,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt8
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt8)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
