/*
 * Converts an AttachmentFileSetRealmObjectV1 into AttachmentFileSetData. Other data types in this
 * class carry the resulting ID as their AttachmentFileSetId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="AttachmentFileSetData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static AttachmentFileSetData ToData([NotNull] this AttachmentFileSetRealmObjectV1 realmObject)
        {
            // TargetType is a direct cast to AttachmentTargetType, so the stored code is not
            // checked. IsActive is assigned as stored. ClientDeletedAt is null unless the row
            // holds a deletion time.
            return new AttachmentFileSetData
            {
                AttachmentFileSetId = new ClientAttachmentFileSetId(realmObject.AttachmentFileSetId),
                TargetType = (AttachmentTargetType)realmObject.TargetType,
                IsActive = realmObject.IsActive,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
