/*
 * Result of an Apple stamp-set purchase, carrying an array of stamp-set statuses.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class AppleStampSetCommodityPurchasedResponse
    {
        public StampSetStatusResponse[] StampSetStatuses { get; set; }
    }
}
