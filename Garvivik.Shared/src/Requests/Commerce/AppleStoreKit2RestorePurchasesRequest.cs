/*
 * Carries a restore-purchases request: one non-nullable transaction id and the reason the restore
 * was asked for.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Commerce;

[Preserve(AllMembers = true)]
public class AppleStoreKit2RestorePurchasesRequest
{
    public BillingTransactionId TransactionId { get; set; }

    /// <summary>
    /// リストアリクエストのタイミング
    /// </summary>
    public RestorePurchasesReason Reason { get; set; }
}
