namespace Garvivik.Shared.Requests.Commerce
{
    /// <summary>
    /// Stamp purchase. The transaction and receipt may be absent; only the SKU is required.
    /// </summary>
    public class AppleStampSetCommodityPurchasedRequest
    {

        /// <summary>
        /// スタンプセット商品SKUID
        /// </summary>
        public StampSetCommoditySKUId StampSetCommoditySKUId { get; set; }

        /// <summary>
        /// 取引ID
        /// </summary>
        public BillingTransactionId? TransactionId { get; set; }

        /// <summary>
        /// オリジナル取引ID
        /// </summary>
        public BillingTransactionId? OriginalTransactionId { get; set; }

        /// <summary>
        /// レシート
        /// </summary>
        public BillingReceipt? Receipt { get; set; }

        /// <summary>
        /// リトライ回数
        /// </summary>
        public int RetryCount { get; set; }
    }
}
