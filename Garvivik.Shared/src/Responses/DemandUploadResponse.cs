/*
 * Lists upload URIs, each tagged with an integer Index, and flags an exceeded quota.
 */
namespace Garvivik.Shared.Responses
{
    public class DemandUploadResponse
    {
        public class FileUpload
        {
            public int Index { get; set; }
            public string UploadUri { get; set; }
        }

        public FileUpload[] Uploads { get; set; }

        public bool QuotaExceeded { get; set; }
    }
}
