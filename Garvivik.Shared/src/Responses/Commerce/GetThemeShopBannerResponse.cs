/*
 * Holds a theme shop banner's image URI and its link target URI.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    // マスターデータ不要
    public class GetThemeShopBannerResponse {
        public string BannerImageUri { get; set; }
        public string BannerHrefUri { get; set; }
    }
}
