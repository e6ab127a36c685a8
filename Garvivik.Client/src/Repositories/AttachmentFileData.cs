/*
 * Describes one attached file: its id, optional owning file set, uploader, MIME type, optional
 * image size and position, attach time and an optional outbox file name.
 * RepositorySortComparers.AttachmentFile orders these records by Position, then ClientAttachedAt,
 * then AttachmentFileId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class AttachmentFileData : UserDataObjectBase
    {
        [NotNull]
        public ClientAttachmentFileId AttachmentFileId { get; set; }

        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }

        [NotNull]
        public UserId UploaderUserId { get; set; }

        public string? Name { get; set; }

        [NotNull]
        public string MimeType { get; set; }

        /// <summary>
        /// Width and height are separately nullable; nothing here requires them to be set together
        /// or only for image MIME types.
        /// </summary>
        public int? ImageWidth { get; set; }

        public int? ImageHeight { get; set; }

        /// <summary>
        /// In RepositorySortComparers.AttachmentFile a null Position sorts before any number,
        /// giving for example null, 1, 2.
        /// </summary>
        public int? Position { get; set; }

        [NotNull]
        public JstClientDateTime ClientAttachedAt { get; set; }

        public string? OutboxFileName { get; set; }

        public override string ToString()
        {
            return $"AttachmentFile({string.Join(", ", new object?[] { AttachmentFileId })})";
        }

        public AttachmentFileData ShallowClone()
        {
            return (AttachmentFileData)MemberwiseClone();
        }
    }
}
