using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    public class GetThemeCommodityDetailsResponse
    {
        // SKU固有

        public ThemeCommoditySKUId ThemeCommoditySKUId { get; set; }
        // 連動型

        public ThemeCommodityId ThemeCommodityId { get; set; }

        public ThemeId ThemeId { get; set; } // API上は1つのみだが、将来的に増える可能性あり
        public string Name { get; set; } // NameはThemeの複数のStampGroupを見て持って来る
        public string Description { get; set; }
        public string Copyright { get; set; }
        /// <summary>
        /// An array of image URIs, where the stamp set detail has a single description image URI
        /// and a single page URI.
        /// </summary>
        public string[] DescriptionImageUris { get; set; }
        public BillingProductId? BillingProductId { get; set; } // 連動型のみ変動
        public BillingPlatformId BillingPlatformId { get; set; } // 常にiOSしかないことを想定
        public string Price { get; set; }
        public string RegularPrice { get; set; }
        public int? DurationDays { get; set; } // Commodityの場合はなし
        public bool IsNew { get; set; }

        public ThemeStatus Status { get; set; } // 非保有のことが多いが、プロモーションコードで入手したなどの場合はあり得る
        public ThemeShopRelatedItemResponse[] RelatedItems { get; set; }
        public string Notification { get; set; }
        /// <summary>
        /// PlanAppealDescription and ExternalLinks mirror the stamp set detail response.
        /// </summary>
        public string PlanAppealDescription { get; set; }
        public ShopExternalLinkResponse[] ExternalLinks { get; set; }
    }
}
