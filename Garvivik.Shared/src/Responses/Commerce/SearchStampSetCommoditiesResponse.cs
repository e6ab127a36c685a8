using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Commerce;

[Preserve(AllMembers = true)]
public class SearchStampSetCommoditiesResponse
{
    /// <summary>
    /// One catalogue entry per SKU; nested type kept preserved too, since preserving the outer
    /// class does not cover it.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CommodityEntry
    {
        /// <summary>
        /// SKU ID
        /// </summary>
        public StampSetCommoditySKUId StampSetCommoditySKUId { get; set; }

        /// <summary>
        /// Tier ID
        /// </summary>
        public StampSetCommodityId StampSetCommodityId { get; set; }

        /// <summary>
        /// Tier 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 通常販売価格
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// 課金前販売価格
        /// </summary>
        public string RegularPrice { get; set; }

        /// <summary>
        /// 購入後に無料（１ヶ月無料など）で利用できるならtrue
        /// </summary>
        public bool IsTakeFree { get; set; }

        /// <summary>
        /// 利用可能期間
        /// </summary>
        public int DurationDays { get; set; }

        /// <summary>
        /// ビジュアル要素
        /// </summary>
        public ShopItemDecorations Decorations { get; set; }
    }

    /// <summary>
    /// Entries found for the search text; may be empty when nothing matches.
    /// </summary>
    public CommodityEntry[] Commodities { get; set; }
}
