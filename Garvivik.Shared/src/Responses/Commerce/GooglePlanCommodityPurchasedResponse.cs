/*
 * Result of a Google plan purchase, carrying an array of plan statuses.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class GooglePlanCommodityPurchasedResponse
    {
        public PlanStatusResponse[] PlanStatuses { get; set; }
    }
}
