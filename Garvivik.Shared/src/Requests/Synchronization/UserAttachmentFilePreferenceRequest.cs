/*
 * Carries a per-user preference for one attachment file, keyed by UserAttachmentFilePreferenceId,
 * with AttachmentFileId naming the file and AdditionalInformationKey held as a string.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserAttachmentFilePreferenceRequest : SynchronizationRequestBase, IIdentifiable<UserAttachmentFilePreferenceId>
    {
        public UserAttachmentFilePreferenceId UserAttachmentFilePreferenceId { get; set; }
        UserAttachmentFilePreferenceId IIdentifiable<UserAttachmentFilePreferenceId>.ObjectId => UserAttachmentFilePreferenceId;
        public RequestProperty<AttachmentFileId> AttachmentFileId { get; set; }
        public RequestProperty<string> AdditionalInformationKey { get; set; }
    }
}
