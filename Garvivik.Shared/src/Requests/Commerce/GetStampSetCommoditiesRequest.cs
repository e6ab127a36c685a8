/*
 * Carries a stamp shop type and a last-visit time, given as a JstClientDateTime that is not
 * wrapped in RequestProperty.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    public class GetStampSetCommoditiesRequest
    {
        /// <summary>
        /// 種別
        /// </summary>
        public StampShopType Type { get; set; }

        /// <summary>
        /// 最終閲覧日時
        /// </summary>
        public JstClientDateTime LastVisitedAt { get; set; }
    }
}
