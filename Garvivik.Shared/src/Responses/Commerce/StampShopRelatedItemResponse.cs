/*
 * Identifies one related stamp set commodity by SKU and commodity id, with its display name.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    /// <summary>
    /// 関連商品型情報
    /// </summary>
    public class StampShopRelatedItemResponse {
        public StampSetCommoditySKUId StampSetCommoditySKUId { get; set; }
        public StampSetCommodityId StampSetCommodityId { get; set; }
        public string Name { get; set; }
    }
}
