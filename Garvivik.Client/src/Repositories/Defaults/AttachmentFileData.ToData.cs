/*
 * Maps an AttachmentFileRealmObjectV1 to AttachmentFileData, which describes one attached file:
 * its set, uploader, name, MIME type, image size, position and outbox file name.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="AttachmentFileData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static AttachmentFileData ToData([NotNull] this AttachmentFileRealmObjectV1 realmObject)
        {
            // AttachmentFileSetId is nullable here, so a file row with no set yields null instead
            // of a set ID. ImageWidth, ImageHeight and Position are assigned unchanged, and this
            // method does not check that they are positive. ClientAttachedAt is required and
            // always converted. ClientDeletedAt is converted only when present.
            return new AttachmentFileData
            {
                AttachmentFileId = new ClientAttachmentFileId(realmObject.AttachmentFileId),
                AttachmentFileSetId = realmObject.AttachmentFileSetId is { } attachmentFileSetId1
                    ? new ClientAttachmentFileSetId(attachmentFileSetId1)
                    : (ClientAttachmentFileSetId?)null,
                UploaderUserId = new UserId(realmObject.UploaderUserId),
                Name = realmObject.Name,
                MimeType = realmObject.MimeType,
                ImageWidth = realmObject.ImageWidth,
                ImageHeight = realmObject.ImageHeight,
                Position = realmObject.Position,
                ClientAttachedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientAttachedAt),
                OutboxFileName = realmObject.OutboxFileName,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt10
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt10)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
