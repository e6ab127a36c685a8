/*
 * Builds an AnomalyRoutineStampData from an AnomalyRoutineStampRealmObjectV1, carrying a stamp's
 * position and placement time under the owning anomaly routine's ID.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="AnomalyRoutineStampData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static AnomalyRoutineStampData ToData([NotNull] this AnomalyRoutineStampRealmObjectV1 realmObject)
        {
            // PositionX and PositionY are assigned as stored, with no scaling or clamping here.
            // PlacedAt and the three client timestamps all use DateTimeOffsetToJstClientDateTime.
            // Only ClientDeletedAt may be null, and then its converter is skipped. The anomaly
            // routine ID and StampId are the only identifiers this method sets.
            return new AnomalyRoutineStampData
            {
                AnomalyRoutineId = new ClientAnomalyRoutineId(realmObject.AnomalyRoutineId),
                IsActive = realmObject.IsActive,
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
