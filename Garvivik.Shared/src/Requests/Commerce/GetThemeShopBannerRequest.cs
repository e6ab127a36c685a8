/*
 * Pairs a theme shop id with a ThemeShopOrder value in one request body.
 */
namespace Garvivik.Shared.Requests.Commerce
{
    public class GetThemeShopBannerRequest
    {
        /// <summary>
        /// テーマショップID
        /// </summary>
        public ThemeShopId ThemeShopId { get; set; }

        public ThemeShopOrder ShopOrder { get; set; }
    }
}
