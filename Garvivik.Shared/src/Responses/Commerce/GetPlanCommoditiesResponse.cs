/*
 * Lists plan commodities; each nested CommodityEntry links a commodity to a plan and billing
 * platform with string prices and plan and free durations.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    public class GetPlanCommoditiesResponse
    {
        public CommodityEntry[] Commodities { get; set; }

        public class CommodityEntry
        {
            public PlanCommodityId PlanCommodityId { get; set; }
            public PlanId PlanId { get; set; }
            /// <summary>
            /// Nullable, so an entry may carry no billing product id.
            /// </summary>
            public BillingProductId? BillingProductId { get; set; }
            public BillingPlatformId BillingPlatformId { get; set; }
            public string Price { get; set; }
            public string RegularPrice { get; set; }
            public PlanDuration Duration { get; set; }
            public PlanDuration FreeDuration { get; set; }
            /// <summary>
            /// Per-entry obsolete flag; as a plain bool it is false when not set.
            /// </summary>
            public bool IsObsolete { get; set; }
        }
    }
}
