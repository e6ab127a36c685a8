/*
 * Identifies the stamp set commodity by its commodity id, not by its SKU id.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    public class GetStampSetCommodityDetailsRequest
    {
        /// <summary>
        /// スタンプセット販売商品ID
        /// </summary>
        public StampSetCommodityId StampSetCommodityId { get; set; }
    }
}
