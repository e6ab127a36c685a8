/*
 * Maps a stored AnomalyRoutineRealmObjectV1 onto a new AnomalyRoutineData. It is one ToData
 * overload of the partial RealmObjectToDataExtensions class, and the compiler picks it by the
 * receiver's static type. IDs are wrapped in typed ID structs and integer codes are cast to enums.
 * Dates, times, repeat order and timestamps go through RealmConvert helpers.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="AnomalyRoutineData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static AnomalyRoutineData ToData([NotNull] this AnomalyRoutineRealmObjectV1 realmObject)
        {
            // Members are assigned in the order written, so a throwing RealmConvert call ends the
            // conversion and nothing is returned. The [NotNull] annotation only informs analyzers,
            // and a null receiver fails on its first property read. Enum casts do no range check:
            // a stored AnomalyRoutineType of 7 with no named member still becomes
            // (AnomalyRoutineType)7. StartTime, EndTime and ClientDeletedAt use the `is { }`
            // pattern, so a null column gives null and its converter is never called. Both times
            // can be null whatever IsAllDay holds.
            return new AnomalyRoutineData
            {
                AnomalyRoutineId = new ClientAnomalyRoutineId(realmObject.AnomalyRoutineId),
                RoutineId = new ClientRoutineId(realmObject.RoutineId),
                RepeatOrder = RealmConvert.IntToRepeatOrder(realmObject.RepeatOrder),
                IsActive = realmObject.IsActive,
                AnomalyRoutineType = (AnomalyRoutineType)realmObject.AnomalyRoutineType,
                Title = realmObject.Title,
                StartDate = RealmConvert.DateTimeOffsetToUserDate(realmObject.StartDate),
                StartTime = realmObject.StartTime is { } startTime
                    ? RealmConvert.IntToUserTime(startTime)
                    : (UserTime?)null,
                EndTime = realmObject.EndTime is { } endTime
                    ? RealmConvert.IntToUserTime(endTime)
                    : (UserTime?)null,
                IsAllDay = realmObject.IsAllDay,
                Attributes = (AnomalyRoutineAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
