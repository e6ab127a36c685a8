/*
 * Carries the AttachmentFileId of the attachment a delete request targets.
 */
namespace Garvivik.Shared.Requests
{
    public class AttachmentDeleteRequest
    {
        public AttachmentFileId AttachmentFileId { get; set; }
    }
}
