namespace Garvivik.Client.Logics.Domains.Shop
{
    /// <summary>
    /// The outcome of a shop purchase: <see cref="ShopItemPurchaseSuccessResult"/> or
    /// <see cref="ShopItemPurchaseFailureResult"/>.
    /// </summary>
    public interface IShopItemPurchaseResult
    {
    }
}
