/*
 * Turns a RoutineStampRealmObjectV1 into RoutineStampData, a stamp placed on a routine at
 * PositionX and PositionY, with its placement time.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="RoutineStampData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static RoutineStampData ToData([NotNull] this RoutineStampRealmObjectV1 realmObject)
        {
            // Unlike the AnomalyRoutineStampData overload, no IsActive flag is mapped here.
            // PlacedAt is required and always converted. Only ClientDeletedAt has a null branch.
            return new RoutineStampData
            {
                RoutineId = new ClientRoutineId(realmObject.RoutineId),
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
