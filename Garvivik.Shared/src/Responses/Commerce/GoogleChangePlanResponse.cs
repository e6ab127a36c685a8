/*
 * Result of a Google plan change, carrying an array of plan statuses.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class GoogleChangePlanResponse
    {
        public PlanStatusResponse[] PlanStatuses { get; set; }
    }
}
