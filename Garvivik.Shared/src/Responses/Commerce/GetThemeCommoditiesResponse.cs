/*
 * Lists the theme commodities of one theme shop, with separate new-item flags for paid and free
 * themes. Each entry has SKU and commodity ids, a name, a price string, an optional duration and
 * several sort ranks.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    public class GetThemeCommoditiesResponse
    {
        public ThemeShopId ThemeShopId { get; set; }
        public CommodityEntry[] Commodities { get; set; }
        public bool HasNewPaidItems { get; set; }
        public bool HasNewFreeItems { get; set; }

        public class
            CommodityEntry
        {
            public ThemeCommoditySKUId ThemeCommoditySKUId { get; set; } // SKU
            public ThemeCommodityId ThemeCommodityId { get; set; }

            public string Name { get; set; }
            public string Price { get; set; }
            /// <summary>
            /// Nullable here, whereas the DurationDays of a stamp set entry is a plain int.
            /// </summary>
            public int? DurationDays { get; set; }

            public int SalesRank { get; set; } // Sortedで渡される順番

            public int? SalesOrder { get; set; } // 販売期間でソートしたときの順位
            public int? ReleaseOrder { get; set; } // リリースが新しい順でソートしたときの順位
            public int? FreeOrder { get; set; } // 無料テーマ用のソート順位
            public ShopItemDecorations Decorations { get; set; } // リボンなど
        }
    }
}
