/*
 * Carries one attachment file's fields in a synchronization request, keyed by a plain
 * AttachmentFileId, with each other field wrapped in RequestProperty.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class AttachmentFileRequest : SynchronizationRequestBase, IIdentifiable<AttachmentFileId>
    {
        public AttachmentFileId AttachmentFileId { get; set; }
        AttachmentFileId IIdentifiable<AttachmentFileId>.ObjectId => AttachmentFileId;
        /// <summary>
        /// The set id is nullable inside the wrapper, so a file can be sent with no set id.
        /// </summary>
        public RequestProperty<AttachmentFileSetId?> AttachmentFileSetId { get; set; }
        public RequestProperty<UserId> UploaderUserId { get; set; }
        public RequestProperty<string> Name { get; set; }
        /// <summary>
        /// Width and height are nullable ints, so they can be left empty for a file.
        /// </summary>
        public RequestProperty<int?> ImageWidth { get; set; }
        public RequestProperty<int?> ImageHeight { get; set; }
        public RequestProperty<int?> Position { get; set; }
        public RequestProperty<JstClientDateTime> ClientAttachedAt { get; set; }
    }
}
