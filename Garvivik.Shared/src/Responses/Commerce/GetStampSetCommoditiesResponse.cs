/*
 * Lists the stamp set commodities of one stamp shop, with a flag for new items. Each entry pairs a
 * SKU id and a commodity id with a display name, price strings, a free flag, a duration in days
 * and sort ranks.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    public class GetStampSetCommoditiesResponse {
        public StampShopId StampShopId { get; set; }
        public CommodityEntry[] Commodities { get; set; }
        public bool HasNewItem { get; set; }

        public class
            CommodityEntry
        {
            public StampSetCommoditySKUId StampSetCommoditySKUId { get; set; } // SKU
            public StampSetCommodityId StampSetCommodityId { get; set; }

            public string Name { get; set; }
            public string Price { get; set; }
            public string RegularPrice { get; set; }
            public bool IsTakeFree { get; set; }

            public int DurationDays { get; set; }

            public int SalesRank { get; set; } // Sortedで渡される順番

            /// <summary>
            /// Nullable, unlike SalesRank, so an entry may lack a sales-period or release rank.
            /// </summary>
            public int? SalesOrder { get; set; } // 販売期間でソートしたときの順位
            public int? ReleaseOrder { get; set; } // リリースが新しい順でソートしたときの順位

            public ShopItemDecorations Decorations { get; set; } // リボンなど
        }
    }
}
