/*
 * Carries an ad-removal purchase report to the server: the commodity id, the receipt's transaction
 * id, an optional original transaction id and a retry count. The type itself checks none of these
 * values.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Commerce;

[Preserve(AllMembers = true)]
public class AppleStoreKit2AdRemovalCommodityPurchasedRequest
{
    /// <summary>
    /// 対象のAppleStoreKit2ProducvtID.jsonファイルに定義されているCommodityId
    /// </summary>
    public AdRemovalCommodityId AdRemovalCommodityId { get; set; }

    /// <summary>
    /// 購入レシートに記載されているトランザクションID
    /// </summary>
    public BillingTransactionId TransactionId { get; set; }

    /// <summary>
    /// 購入レシートに記載されているオリジナルトランザクションID
    /// </summary>
    public BillingTransactionId? OriginalTransactionId { get; set; }

    /// <summary>
    /// Defaults to 0 when it is not set. Nothing in this type bounds it, so a negative count is
    /// kept as it is.
    /// </summary>
    public int RetryCount { get; set; }
}
