/*
 * Lists each file to upload, with its MIME type and FileSize, as nested UploadingFile entries.
 */
namespace Garvivik.Shared.Requests
{
    public class DemandUploadRequest
    {
        public class UploadingFile {
            public string MimeType { get; set; }
            public FileSize FileSize { get; set; }
        }

        public UploadingFile[] UploadingFiles { get; set; }
    }
}
