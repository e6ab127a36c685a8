/*
 * Describes an attachment file set with its target type and an active flag; other records
 * reference it through a nullable AttachmentFileSetId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class AttachmentFileSetResponse: SynchronizationResponseBase, IIdentifiable<AttachmentFileSetId>
    {
        public AttachmentFileSetId AttachmentFileSetId { get; set; }
        public AttachmentTargetType TargetType { get; set; }
        public bool IsActive { get; set; }

        AttachmentFileSetId IIdentifiable<AttachmentFileSetId>.ObjectId => AttachmentFileSetId;
    }
}
