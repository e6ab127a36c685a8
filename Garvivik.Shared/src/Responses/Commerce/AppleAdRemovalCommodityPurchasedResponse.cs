/*
 * Result of an Apple ad-removal purchase, carrying only the assignment reason.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class AppleAdRemovalCommodityPurchasedResponse
    {
        public AdRemovalAssignmentReason Reason { get; set; }
    }
}
