/*
 * Lists ad-removal commodities, one nested CommodityEntry per offer, each tied to a billing
 * platform and priced with plain strings rather than numbers.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    public class GetAdRemovalCommoditiesResponse
    {
        public CommodityEntry[] Commodities { get; set; }

        public class CommodityEntry
        {
            public AdRemovalCommodityId AdRemovalCommodityId { get; set; }
            /// <summary>
            /// Nullable, so an entry can be sent without a billing product id.
            /// </summary>
            public BillingProductId? BillingProductId { get; set; }
            public BillingPlatformId BillingPlatformId { get; set; }
            public string Price { get; set; }
            public string RegularPrice { get; set; }
        }
    }
}
