using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    /// <summary>
    /// Plan purchase. OriginalTransactionId is optional; RetryCount is the number of resends.
    /// </summary>
    public class ApplePlanCommodityPurchasedRequest
    {
        /// <summary>
        /// プラン商品ID
        /// </summary>
        public PlanCommodityId PlanCommodityId { get; set; }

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
