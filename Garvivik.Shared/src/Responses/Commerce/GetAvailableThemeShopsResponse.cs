/*
 * Lists the theme shop types available, as an array of ThemeShopType values.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class GetAvailableThemeShopsResponse
    {
        public ThemeShopType[] AvailableShops { get; set; }
    }
}
