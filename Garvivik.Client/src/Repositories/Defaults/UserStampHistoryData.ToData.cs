/*
 * Turns a UserStampHistoryRealmObjectV1 into UserStampHistoryData, which records when a user last
 * used a stamp.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserStampHistoryData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserStampHistoryData ToData([NotNull] this UserStampHistoryRealmObjectV1 realmObject)
        {
            // LastUsedAt uses DateTimeOffsetToUserDateTime, not the client converter. It becomes a
            // UserDateTime, while the bookkeeping timestamps become JstClientDateTime.
            return new UserStampHistoryData
            {
                UserStampHistoryId = new ClientUserStampHistoryId(realmObject.UserStampHistoryId),
                UserId = new UserId(realmObject.UserId),
                StampId = new StampId(realmObject.StampId),
                LastUsedAt = RealmConvert.DateTimeOffsetToUserDateTime(realmObject.LastUsedAt),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
