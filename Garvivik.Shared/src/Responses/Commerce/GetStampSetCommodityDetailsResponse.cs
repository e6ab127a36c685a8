/*
 * Detail view of one stamp set commodity: its SKU and commodity ids, the stamp set with its stamp
 * ids, descriptive texts and links, billing and price data, ownership status, related items and
 * external links.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    public class GetStampSetCommodityDetailsResponse
    {
        // SKU固有

        public StampSetCommoditySKUId StampSetCommoditySKUId { get; set; }
        // Commodity固有

        public StampSetCommodityId StampSetCommodityId { get; set; }

        public StampSetId StampSetId { get; set; } // API上は1つのみだが、将来的に増える可能性あり
        public StampId[] StampIds { get; set; }

        public string Name { get; set; } // NameはStampSetの複数のStampGroupを見て持って来る
        public string Description { get; set; }
        public string DescriptionImageUri { get; set; }
        public string DescriptionPageUri { get; set; }
        public string Copyright { get; set; }
        /// <summary>
        /// Nullable, unlike BillingPlatformId, so it may be absent while the platform is always
        /// set.
        /// </summary>
        public BillingProductId? BillingProductId { get; set; }
        public BillingPlatformId BillingPlatformId { get; set; }
        /// <summary>
        /// Prices are strings, not numeric types.
        /// </summary>
        public string Price { get; set; }
        public string RegularPrice { get; set; }
        public int DurationDays { get; set; }
        public bool IsNew { get; set; }

        public StampSetStatus Status { get; set; } // 非保有のことが多いが、プロモーションコードで入手したなどの場合はあり得る
        public StampShopRelatedItemResponse[] RelatedItems { get; set; }
        public string Notification { get; set; }

        public string PlanAppealDescription { get; set; }
        public ShopExternalLinkResponse[] ExternalLinks { get; set; }
    }
}
