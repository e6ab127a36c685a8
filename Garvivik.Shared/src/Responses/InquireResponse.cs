/*
 * Returns one message string in reply to an inquiry.
 */
namespace Garvivik.Shared.Responses
{
    public class InquireResponse
    {
        public string Message { get; set; }
    }
}
