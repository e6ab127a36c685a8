/*
 * Carries the new screen name string for a screen-name change request.
 */
namespace Garvivik.Shared.Requests
{
    public class ChangeScreenNameRequest
    {
        public string NewScreenName { get; set; }
    }
}
