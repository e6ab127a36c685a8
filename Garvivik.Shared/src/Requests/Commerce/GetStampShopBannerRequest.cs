/*
 * Pairs a stamp shop id with a StampShopOrder value in one request body.
 */
namespace Garvivik.Shared.Requests.Commerce
{
    public class GetStampShopBannerRequest
    {
        /// <summary>
        /// スタンプショップID
        /// </summary>
        public StampShopId StampShopId { get; set; }

        public StampShopOrder ShopOrder { get; set; }
    }
}
