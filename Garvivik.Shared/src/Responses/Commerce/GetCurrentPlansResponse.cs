/*
 * Current plans of the user, as an array of plan statuses.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class GetCurrentPlansResponse
    {
        public PlanStatusResponse[] PlanStatuses { get; set; }
    }
}
