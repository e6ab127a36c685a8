/*
 * Wraps stored attachment data to expose its id, name and client attach time, and to build the
 * list item that displays the same data.
 */
using Garvivik.Shared;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class AttachmentFile
    {
        private readonly AttachmentFileData _attachmentFileData;

        public ClientAttachmentFileId Id => _attachmentFileData.AttachmentFileId;

        /// <summary>
        /// A missing name comes back as an empty string, so callers never get null.
        /// </summary>
        public string Name => _attachmentFileData.Name ?? "";

        public JstClientDateTime AttachedAt => _attachmentFileData.ClientAttachedAt;

        public AttachmentFile(AttachmentFileData attachmentFileData)
        {
            _attachmentFileData = attachmentFileData;
        }

        public AttachmentFileListItem ToAttachmentFileListItem()
        {
            return new AttachmentFileListItem(_attachmentFileData);
        }
    }
}
