/*
 * Returns the URL string to open for SmartPass login.
 */
namespace Garvivik.Shared.Responses
{
    public class GetSmartPassLoginUrlResponse
    {
        public string Url { get; set; }
    }
}
