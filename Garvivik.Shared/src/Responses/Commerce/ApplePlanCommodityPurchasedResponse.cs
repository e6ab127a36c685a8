/*
 * Result of an Apple plan purchase, carrying an array of plan statuses.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class ApplePlanCommodityPurchasedResponse
    {
        public PlanStatusResponse[] PlanStatuses { get; set; }
    }
}
