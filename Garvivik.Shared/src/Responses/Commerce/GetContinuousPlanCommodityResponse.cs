/*
 * Describes a single continuous plan commodity: its plan, billing product and platform, string
 * prices, and plan and free durations. Unlike the list entries, BillingProductId here is not
 * nullable.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class GetContinuousPlanCommodityResponse
    {
        public PlanCommodityId PlanCommodityId { get; set; }
        public PlanId PlanId { get; set; }
        public BillingProductId BillingProductId { get; set; }
        public BillingPlatformId BillingPlatformId { get; set; }
        public string Price { get; set; }
        public string RegularPrice { get; set; }
        public PlanDuration Duration { get; set; }
        public PlanDuration FreeDuration { get; set; }
    }
}
