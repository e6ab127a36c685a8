/*
 * Result of an Apple theme purchase, carrying an array of theme statuses.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class AppleThemeCommodityPurchasedResponse
    {
        public ThemeStatusResponse[] ThemeStatuses { get; set; }
    }
}
