using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    /// <summary>
    /// The signature is sent alongside the receipt. There is no original transaction or retry
    /// count.
    /// </summary>
    public class GoogleAdRemovalCommodityPurchasedRequest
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
        /// レシート
        /// </summary>
        public BillingReceipt Receipt { get; set; }

        /// <summary>
        /// レシートのシグネチャ
        /// </summary>
        public string ReceiptSignature { get; set; }
    }
}
