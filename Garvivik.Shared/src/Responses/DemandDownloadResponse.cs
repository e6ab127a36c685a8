/*
 * Returns one URI string for downloading the requested file.
 */
namespace Garvivik.Shared.Responses
{
    public class DemandDownloadResponse
    {
        public string Uri { get; set; }
    }
}
