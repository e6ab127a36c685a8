using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Commerce;

[Preserve(AllMembers = true)]
public class SearchThemeCommoditiesResponse
{
    /// <summary>
    /// Same shape as the sticker set entry but keyed by theme IDs, so changes to one usually belong
    /// in both.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CommodityEntry
    {
        /// <summary>
        /// SKU ID
        /// </summary>
        public ThemeCommoditySKUId ThemeCommoditySKUId { get; set; }

        /// <summary>
        /// Tier ID
        /// </summary>
        public ThemeCommodityId ThemeCommodityId { get; set; }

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
