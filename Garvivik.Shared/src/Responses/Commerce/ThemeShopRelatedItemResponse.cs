/*
 * Identifies one related theme commodity by SKU and commodity id, with its name, matching the
 * stamp shop counterpart.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    /// <summary>
    /// 関連商品型情報
    /// </summary>
    public class ThemeShopRelatedItemResponse {
        public ThemeCommoditySKUId ThemeCommoditySKUId { get; set; } // SKU
        public ThemeCommodityId ThemeCommodityId { get; set; } // 連動型
        public string Name { get; set; }
    }
}
