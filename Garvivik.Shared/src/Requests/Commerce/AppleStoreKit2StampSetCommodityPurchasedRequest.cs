/*
 * Carries a stamp-set purchase report. Unlike the ad-removal and plan requests, both transaction
 * ids here are nullable, so a report can be sent with no transaction id at all.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Commerce;

[Preserve(AllMembers = true)]
public class AppleStoreKit2StampSetCommodityPurchasedRequest
{
    /// <summary>
    /// 対象のAppleStoreKit2ProducvtID.jsonファイルに定義されているCommodityId
    /// </summary>
    public StampSetCommoditySKUId StampSetCommoditySKUId { get; set; }

    /// <summary>
    /// 購入レシートに記載されているトランザクションID
    /// </summary>
    public BillingTransactionId? TransactionId { get; set; }

    /// <summary>
    /// 購入レシートに記載されているオリジナルトランザクションID
    /// </summary>
    public BillingTransactionId? OriginalTransactionId { get; set; }

    /// <summary>
    /// Defaults to 0 when it is not set. This type places no bound on it.
    /// </summary>
    public int RetryCount { get; set; }
}
