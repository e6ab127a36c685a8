/*
 * Identifies the stamp set commodity by its SKU id instead of its commodity id.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    public class GetStampSetCommodityDetailsBySKURequest
    {
        /// <summary>
        /// スタンプセット商品SKUID
        /// </summary>
        public StampSetCommoditySKUId StampSetCommoditySKUId { get; set; }
    }
}
