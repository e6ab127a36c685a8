/*
 * Stores an additional-information key for one attachment file, keyed by its own preference id and
 * linked to the file through AttachmentFileId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class UserAttachmentFilePreferenceResponse: SynchronizationResponseBase, IIdentifiable<UserAttachmentFilePreferenceId>
    {
        public UserAttachmentFilePreferenceId UserAttachmentFilePreferenceId { get; set; }
        public AttachmentFileId AttachmentFileId { get; set; }
        public string AdditionalInformationKey { get; set; }

        UserAttachmentFilePreferenceId IIdentifiable<UserAttachmentFilePreferenceId>.ObjectId => UserAttachmentFilePreferenceId;
    }
}
