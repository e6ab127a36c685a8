/*
 * Sends back a single AdRemovalAssignmentReason as the whole result of an ad-removal purchase.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Commerce;

[Preserve(AllMembers = true)]
public class AppleStoreKit2AdRemovalCommodityPurchasedResponse
{
    /// <summary>
    /// 広告削除の理由
    /// </summary>
    public AdRemovalAssignmentReason Reason { get; set; }
}
