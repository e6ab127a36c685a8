/*
 * Returns the title and content of a generic alert looked up by id.
 */
namespace Garvivik.Shared.Responses
{
    public class GetGenericAlertByIdResponse
    {
        public string Content { get; set; }
        public string Title { get; set; }
    }
}
