/*
 * Three reasons numbered from 0; Unspecified is zero and the default.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum RestorePurchasesReason
    {
        Unspecified = 0,
        UserRequested = 1,
        HandledByUnfinishedPurchases = 2,
    }
}
