/*
 * Carries an attachment file set's target type and active flag in a synchronization request, keyed
 * by a plain AttachmentFileSetId that it exposes through IIdentifiable.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class AttachmentFileSetRequest : SynchronizationRequestBase, IIdentifiable<AttachmentFileSetId>
    {
        public AttachmentFileSetId AttachmentFileSetId { get; set; }
        AttachmentFileSetId IIdentifiable<AttachmentFileSetId>.ObjectId => AttachmentFileSetId;
        public RequestProperty<AttachmentTargetType> TargetType { get; set; }
        public RequestProperty<bool> IsActive { get; set; }
    }
}
