/*
 * Request body for restoring purchases, holding receipts, their signatures and a reason, each in a
 * backing field behind a plain property with no checks.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests.Commerce;

[Preserve(AllMembers = true)]
public class GoogleRestoreAndCorrectPurchasesRequest
{
    private BillingReceipt[] _receipts;
    /// <summary>
    /// Separate from Receipts; nothing here enforces equal length or matching order between the two
    /// arrays.
    /// </summary>
    private string[] _receiptSignatures;
    private RestoreAndCorrectPurchasesReason _reason;

    public BillingReceipt[] Receipts
    {
        get => _receipts;
        set => _receipts = value;
    }

    public string[] ReceiptSignatures
    {
        get => _receiptSignatures;
        set => _receiptSignatures = value;
    }

    public RestoreAndCorrectPurchasesReason Reason
    {
        get => _reason;
        set => _reason = value;
    }
}
