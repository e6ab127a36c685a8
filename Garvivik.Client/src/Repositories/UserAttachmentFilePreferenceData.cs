/*
 * Settable record tying a user and an attachment file to an information key, with a label that
 * shows only the id and a one-level copy.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Extra per-user information tied to one attachment file under a string key.
    /// </summary>
    public class UserAttachmentFilePreferenceData : UserDataObjectBase
    {
        [NotNull] public ClientUserAttachmentFilePreferenceId UserAttachmentFilePreferenceId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public ClientAttachmentFileId AttachmentFileId { get; set; }
        /// <summary>
        /// Strings are immutable, so a shallow copy that shares this value cannot see edits made
        /// through the source.
        /// </summary>
        [NotNull] public string AdditionalInformationKey { get; set; }

        public override string ToString() => $"UserAttachmentFilePreference({string.Join(", ", UserAttachmentFilePreferenceId)})";

        public UserAttachmentFilePreferenceData ShallowClone() => (UserAttachmentFilePreferenceData)MemberwiseClone();
    }
}
