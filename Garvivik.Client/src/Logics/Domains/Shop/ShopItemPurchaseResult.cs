/*
 * Builds the success and failure outcomes that purchase code hands back as
 * IShopItemPurchaseResult.
 */
using System;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public static class ShopItemPurchaseResult
    {
        /// <summary>
        /// Each read of this property, and of Failure, creates a new object, so callers should test
        /// the result's type rather than compare references.
        /// </summary>
        [NotNull]
        public static IShopItemPurchaseResult Success => new ShopItemPurchaseSuccessResult();

        /// <summary>
        /// Carries a fixed user-facing message whose two halves are joined by the platform newline.
        /// </summary>
        [NotNull]
        public static IShopItemPurchaseResult Failure =>
            new ShopItemPurchaseFailureResult("通信に失敗しました。通信環境を確認して" + Environment.NewLine + "再度お試しください。");

        [NotNull]
        public static IShopItemPurchaseResult FailureWithReason(string reason)
        {
            return new ShopItemPurchaseFailureResult(reason);
        }
    }
}
