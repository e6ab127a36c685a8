
/*
 * Describes one attached file for synchronization: its optional set, uploader, name, MIME type,
 * optional image size and position, and client attach time.
 */
namespace Garvivik.Shared.Responses.Synchronization
{
    public class AttachmentFileResponse : SynchronizationResponseBase, IIdentifiable<AttachmentFileId>
    {
        public AttachmentFileId AttachmentFileId { get; set; }
        public AttachmentFileSetId? AttachmentFileSetId { get; set; }
        public UserId UploaderUserId { get; set; }
        public string Name { get; set; }
        public string MimeType { get; set; }
        /// <summary>
        /// Width, height and Position are nullable, so they may be absent.
        /// </summary>
        public int? ImageWidth { get; set; }
        public int? ImageHeight { get; set; }
        public int? Position { get; set; }
        public JstClientDateTime ClientAttachedAt { get; set; }

        AttachmentFileId IIdentifiable<AttachmentFileId>.ObjectId => AttachmentFileId;
    }
}
