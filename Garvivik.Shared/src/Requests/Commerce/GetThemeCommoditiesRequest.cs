/*
 * Carries a theme shop type and two last-visit times. LastVisitedAt is a bare JstClientDateTime,
 * while FreeItemsLastVisitedAt is wrapped in RequestProperty, the same wrapper the synchronization
 * requests use for their fields.
 */
using Garvivik.Shared.Requests.Synchronization;
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    public class GetThemeCommoditiesRequest
    {
        /// <summary>
        /// 種別
        /// </summary>
        public ThemeShopType Type { get; set; }

        /// <summary>
        /// 最終閲覧日時
        /// </summary>
        public JstClientDateTime LastVisitedAt { get; set; }

        /// <summary>
        /// フリーテーマ最終閲覧日時
        /// </summary>
        public RequestProperty<JstClientDateTime> FreeItemsLastVisitedAt { get; set; }
    }
}
