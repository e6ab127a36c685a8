/*
 * Represents a failed shop purchase with an optional explanatory message. The internal constructor
 * means only code in this assembly can create one.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public class ShopItemPurchaseFailureResult : IShopItemPurchaseResult
    {
        [CanBeNull]
        public string Reason { get; }

        internal ShopItemPurchaseFailureResult([CanBeNull] string reason)
        {
            Reason = reason;
        }
    }
}
