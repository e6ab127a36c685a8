/*
 * Returns the theme statuses as an array, which is null unless it is assigned.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Commerce;

[Preserve(AllMembers = true)]
public class AppleStoreKit2ThemeCommodityPurchasedResponse
{
    public ThemeStatusResponse[] ThemeStatuses { get; set; }
}
