/*
 * Points to a plan guidance page by Location, with a TrackingCategory string.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class GetPlanGuidancePageResponse
    {
        public string Location { get; set; }
        public string TrackingCategory { get; set; }
    }
}
