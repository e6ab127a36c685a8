namespace Garvivik.Shared.Requests.Commerce
{

    /// <summary>
    /// Signatures are a separate array from the receipts; the code does not tie them to each other.
    /// </summary>
    public class GoogleRestorePurchasesRequest
    {
        /// <summary>
        /// レシート
        /// </summary>
        public BillingReceipt[] Receipts { get; set; }

        /// <summary>
        /// レシートのシグネチャ
        /// </summary>
        public string[] ReceiptSignatures { get; set; }

        /// <summary>
        /// リストア理由
        /// </summary>
        public RestorePurchasesReason Reason { get; set; }
    }
}
