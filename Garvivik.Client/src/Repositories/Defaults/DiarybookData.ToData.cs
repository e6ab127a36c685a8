/*
 * Maps a DiarybookRealmObjectV1 to DiarybookData, the record that DiaryData entries reference
 * through DiarybookId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="DiarybookData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static DiarybookData ToData([NotNull] this DiarybookRealmObjectV1 realmObject)
        {
            // Name is assigned as stored, and Attributes is cast to DiarybookAttributes without
            // validation. ClientDeletedAt becomes null when unset.
            return new DiarybookData
            {
                DiarybookId = new ClientDiarybookId(realmObject.DiarybookId),
                Name = realmObject.Name,
                Attributes = (DiarybookAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
