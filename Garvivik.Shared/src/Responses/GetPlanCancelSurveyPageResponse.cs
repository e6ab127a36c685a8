/*
 * Returns a Location string pointing to the plan cancel survey page.
 */
namespace Garvivik.Shared.Responses
{
    public class GetPlanCancelSurveyPageResponse
    {
        public string Location { get; set; }
    }
}
