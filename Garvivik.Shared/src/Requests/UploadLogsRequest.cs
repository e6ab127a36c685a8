/*
 * Carries one log as a file name and its content string.
 */
namespace Garvivik.Shared.Requests
{
    public class UploadLogsRequest
    {
        public string FileName { get; set; }
        public string Content { get; set; }
    }
}
