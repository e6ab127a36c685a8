/*
 * Carries one screen name string for an available screen names request.
 */
namespace Garvivik.Shared.Requests
{
    public class GetAvailableScreenNamesRequest
    {
        public string ScreenName { get; set; }
    }
}
