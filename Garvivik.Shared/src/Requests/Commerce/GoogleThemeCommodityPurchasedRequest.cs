namespace Garvivik.Shared.Requests.Commerce
{
    /// <summary>
    /// Only the SKU is required; the receipt may be absent.
    /// </summary>
    public class GoogleThemeCommodityPurchasedRequest
    {

        /// <summary>
        /// テーマ商品SKUID
        /// </summary>
        public ThemeCommoditySKUId ThemeCommoditySKUId { get; set; }

        /// <summary>
        /// 取引ID
        /// </summary>
        public BillingTransactionId? TransactionId { get; set; }

        /// <summary>
        /// レシート
        /// </summary>
        public BillingReceipt? Receipt { get; set; }

        /// <summary>
        /// レシートのシグネチャ
        /// </summary>
        public string ReceiptSignature { get; set; }
    }
}
