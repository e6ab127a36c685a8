/*
 * Signals a successful purchase by its type alone; it holds no data, and only this assembly can
 * construct it.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public class ShopItemPurchaseSuccessResult : IShopItemPurchaseResult
    {
        [PublicAPI]
        internal ShopItemPurchaseSuccessResult()
        {
        }
    }
}
