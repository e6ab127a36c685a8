/*
 * Names an attachment by id and which of its file types to download.
 */
namespace Garvivik.Shared.Requests
{
    public class DemandDownloadRequest
    {
        public AttachmentFileId AttachmentFileId { get; set; }
        public DownloadingAttachmentFileType FileType { get; set; }
    }
}
