using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    /// <summary>
    /// Plan purchase with the receipt and its signature.
    /// </summary>
    public class GooglePlanCommodityPurchasedRequest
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
        /// レシート
        /// </summary>
        public BillingReceipt Receipt { get; set; }

        /// <summary>
        /// レシートのシグネチャ
        /// </summary>
        public string ReceiptSignature { get; set; }
    }
}
