/*
 * Maps a UserStampSetPositionRealmObjectV1 to UserStampSetPositionData: a user's Position for a
 * stamp set, a Hidden flag and the DownloadedAt time.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserStampSetPositionData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserStampSetPositionData ToData([NotNull] this UserStampSetPositionRealmObjectV1 realmObject)
        {
            // DownloadedAt is required and is converted like the client timestamps. Position and
            // Hidden are assigned unchanged, so a hidden set keeps its position value.
            return new UserStampSetPositionData
            {
                UserStampSetPositionId = new ClientUserStampSetPositionId(realmObject.UserStampSetPositionId),
                UserId = new UserId(realmObject.UserId),
                StampSetId = new StampSetId(realmObject.StampSetId),
                Position = realmObject.Position,
                Hidden = realmObject.Hidden,
                DownloadedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.DownloadedAt),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
