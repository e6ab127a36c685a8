/*
 * Returns the title and content of a generic alert looked up by token.
 */
namespace Garvivik.Shared.Responses
{
    public class GetGenericAlertByTokenResponse
    {
        public string Content { get; set; }
        public string Title { get; set; }
    }
}
