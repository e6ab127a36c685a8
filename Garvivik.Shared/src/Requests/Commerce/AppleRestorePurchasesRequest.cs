/*
 * Carries all of the client's receipts as one array, plus a RestorePurchasesReason value for the
 * restore.
 */
namespace Garvivik.Shared.Requests.Commerce
{

    public class AppleRestorePurchasesRequest
    {
        /// <summary>
        /// レシート
        /// </summary>
        public BillingReceipt[] Receipts { get; set; }

        /// <summary>
        /// リストア理由
        /// </summary>
        public RestorePurchasesReason Reason { get; set; }
    }
}
