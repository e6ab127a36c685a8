using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    /// <summary>
    /// Ad removal purchase. OriginalTransactionId is optional; RetryCount is the number of resends.
    /// </summary>
    public class AppleAdRemovalCommodityPurchasedRequest
    {
        /// <summary>
        /// 広告除去商品ID
        /// </summary>
        public AdRemovalCommodityId AdRemovalCommodityId { get; set; }

        /// <summary>
        /// 取引ID
        /// </summary>
        public BillingTransactionId TransactionId { get; set; }

        /// <summary>
        /// オリジナル取引ID
        /// </summary>
        public BillingTransactionId? OriginalTransactionId { get; set; }

        /// <summary>
        /// レシート
        /// </summary>
        public BillingReceipt Receipt { get; set; }

        /// <summary>
        /// リトライ回数
        /// </summary>
        public int RetryCount { get; set; }
    }
}
