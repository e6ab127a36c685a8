/*
 * Maps a StandaloneStampRealmObjectV1 to StandaloneStampData: a stamp owned by a user and anchored
 * to an OriginDate rather than to a schedule or routine ID.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="StandaloneStampData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static StandaloneStampData ToData([NotNull] this StandaloneStampRealmObjectV1 realmObject)
        {
            // OriginDate uses DateTimeOffsetToUserDate and becomes a UserDate. PlacedAt uses the
            // client date-time converter, so the two dates end up in different types. PositionX
            // and PositionY are assigned unchanged.
            return new StandaloneStampData
            {
                StandaloneStampId = new ClientStandaloneStampId(realmObject.StandaloneStampId),
                UserId = new UserId(realmObject.UserId),
                OriginDate = RealmConvert.DateTimeOffsetToUserDate(realmObject.OriginDate),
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
