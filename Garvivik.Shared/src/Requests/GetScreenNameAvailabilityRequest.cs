/*
 * Carries the screen name whose availability is being asked about.
 */
namespace Garvivik.Shared.Requests
{
    public class GetScreenNameAvailabilityRequest
    {
        public string ScreenName { get; set; }
    }
}
