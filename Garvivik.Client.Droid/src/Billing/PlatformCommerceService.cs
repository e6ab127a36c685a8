/*
 * Implements the commerce service on top of a Google Play billing client wrapper. Each paid
 * activation first buys a product through the billing flow, then reports the purchase token,
 * original receipt JSON and signature to the server's Google commerce API, and returns the
 * server's updated statuses. Free themes and stamp sets skip the billing flow and send null
 * transaction data. Two restoration paths collect receipts, either from unfinished purchases or
 * from purchase history, and submit them in one restore request. Start and Stop forward to the
 * single billing client, the only state shared across methods.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.BillingClient.Api;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Responses.Commerce;
using Android.Content;

namespace Garvivik.Client.Droid.Billing
{
    /// <summary>
    /// In-App Billing の入り口です。
    /// </summary>
    public class PlatformCommerceService : ICommerceService
    {
        /// <summary>
        /// Created once from the application context and shared by every purchase, restore and
        /// Start/Stop call on this instance.
        /// </summary>
        private readonly GoogleBillingClient _billing;

        public PlatformCommerceService()
        {
            _billing = new GoogleBillingClient(Application.Context);
        }

        /// <summary>
        /// 課金サーバーとの通信を開始します。
        /// </summary>
        public void Start()
        {
            _billing.Start();
        }

        public void Stop()
        {
            _billing.Stop();
        }

        /// <summary>
        /// Common purchase step for all paid activations: Inapp is passed for ad removal, themes
        /// and stamp sets, and Subs for plans.
        /// </summary>
        private async Task<PurchaseResult> PurchaseAsync(
            GoogleBillingClient.SkuType type,
            BillingProductId productId)
        {
            var skuDetailsSource = await _billing.QuerySkuDetailsAsync(type, productId);
            // If no product details match, the error is logged and ClientCommerceException is
            // thrown, so no billing flow is launched and nothing is sent to the server.
            if (skuDetailsSource == null)
            {
                Logger.Error($"{productId} に該当する商品が見つかりませんでした。");
                throw new ClientCommerceException("商品が見つかりませんでした。");
            }

            // The user id and user client id are passed as SHA-256/Base64 strings rather than in
            // raw form.
            var purchaseSource = await _billing.LaunchBillingFlow(
                skuDetailsSource,
                Obfuscate(GarvivikApplication.Current.UserContext.UserId),
                Obfuscate(GarvivikApplication.Current.UserContext.UserClientId));
            // The purchase token becomes the transaction id and the original JSON becomes the
            // receipt; the signature is kept as a plain string and is sent alongside the receipt.
            return new PurchaseResult(
                new BillingTransactionId(purchaseSource.PurchaseToken),
                new BillingReceipt(purchaseSource.OriginalJson),
                purchaseSource.Signature);
        }

        /// <summary>
        /// Carries one completed store purchase from PurchaseAsync to the server registration
        /// request of the calling Activate method.
        /// </summary>
        public class PurchaseResult
        {
            public BillingTransactionId TransactionId { get; }

            public BillingReceipt Receipt { get; }

            public string ReceiptSignature { get; }

            public PurchaseResult(BillingTransactionId transactionId, BillingReceipt receipt, string receiptSignature)
            {
                TransactionId = transactionId;
                Receipt = receipt;
                ReceiptSignature = receiptSignature;
            }
        }

        /// <summary>
        /// 広告除去を行います。
        /// </summary>
        public async Task ActivateAdRemovalAsync(BillingProductId productId, AdRemovalCommodityId commodityId)
        {
            // The purchase finishes before the tracer starts, so the traced span covers only the
            // server registration call.
            var purchaseResult = await PurchaseAsync(GoogleBillingClient.SkuType.Inapp, productId);
            // A fresh API client is built from the current user context on each call rather than
            // being kept in a field.
            var commerceGoogleApi = new GarvivikApiClient(GarvivikApplication.Current.UserContext).CommerceGoogle;
            using (new Tracking.FirebasePurchasePerformanceTracer().Start(nameof(ActivateAdRemovalAsync)))
            {
                await commerceGoogleApi.AdRemovalCommodityPurchasedAsync(
                    new GoogleAdRemovalCommodityPurchasedRequest
                    {
                        AdRemovalCommodityId = commodityId,
                        TransactionId = purchaseResult.TransactionId,
                        Receipt = purchaseResult.Receipt,
                        ReceiptSignature = purchaseResult.ReceiptSignature,
                    });
            }
        }

        /// <summary>
        /// プランを有効化し、購入登録します。
        /// </summary>
        public async Task<PlanStatusResponse[]> ActivatePlanAsync(BillingProductId productId, PlanCommodityId commodityId)
        {
            var purchaseResult = await PurchaseAsync(GoogleBillingClient.SkuType.Subs, productId);
            var commerceGoogleApi = new GarvivikApiClient(GarvivikApplication.Current.UserContext).CommerceGoogle;
            using (new Tracking.FirebasePurchasePerformanceTracer().Start(nameof(ActivatePlanAsync)))
            {
                var response = await commerceGoogleApi.PlanCommodityPurchasedAsync(
                    new GooglePlanCommodityPurchasedRequest
                    {
                        PlanCommodityId = commodityId,
                        TransactionId = purchaseResult.TransactionId,
                        Receipt = purchaseResult.Receipt,
                        ReceiptSignature = purchaseResult.ReceiptSignature
                    });
                // The statuses are returned from inside the using block; the tracer is disposed
                // after the response has been received.
                return response.PlanStatuses;
            }
        }

        /// <summary>
        /// テーマを購入登録します。
        /// </summary>
        public async Task<ThemeStatusResponse[]> ActivateThemeAsync(
            BillingProductId productId,
            ThemeCommoditySKUId commoditySKUId)
        {
            var purchaseResult = await PurchaseAsync(GoogleBillingClient.SkuType.Inapp, productId);
            var commerceGoogleApi = new GarvivikApiClient(GarvivikApplication.Current.UserContext).CommerceGoogle;
            using (new Tracking.FirebasePurchasePerformanceTracer().Start(nameof(ActivateThemeAsync)))
            {
                var response = await commerceGoogleApi.ThemeCommodityPurchasedAsync(
                    new GoogleThemeCommodityPurchasedRequest
                    {
                        ThemeCommoditySKUId = commoditySKUId,
                        TransactionId = purchaseResult.TransactionId,
                        Receipt = purchaseResult.Receipt,
                        ReceiptSignature = purchaseResult.ReceiptSignature
                    });

                // Returning here disposes the tracer after the theme registration response has
                // arrived.
                return response.ThemeStatuses;
            }
        }

        /// <summary>
        /// スタンプセットを購入登録します。
        /// </summary>
        public async Task<StampSetStatusResponse[]> ActivateStampSetAsync(
            BillingProductId productId,
            StampSetCommoditySKUId commoditySKUId)
        {
            var purchaseResult = await PurchaseAsync(GoogleBillingClient.SkuType.Inapp, productId);
            var commerceGoogleApi = new GarvivikApiClient(GarvivikApplication.Current.UserContext).CommerceGoogle;
            using (new Tracking.FirebasePurchasePerformanceTracer().Start(nameof(ActivateStampSetAsync)))
            {
                var response = await commerceGoogleApi.StampSetCommodityPurchasedAsync(
                    new GoogleStampSetCommodityPurchasedRequest
                    {
                        StampSetCommoditySKUId = commoditySKUId,
                        TransactionId = purchaseResult.TransactionId,
                        Receipt = purchaseResult.Receipt,
                        ReceiptSignature = purchaseResult.ReceiptSignature
                    });

                // Returning here disposes the tracer after the stamp set registration response has
                // arrived.
                return response.StampSetStatuses;
            }
        }

        /// <summary>
        /// 無料テーマを購入登録します。
        /// </summary>
        public async Task<ThemeStatusResponse[]> ActivateFreeThemeAsync(ThemeCommoditySKUId commoditySKUId)
        {
            var commerceGoogleApi = new GarvivikApiClient(GarvivikApplication.Current.UserContext).CommerceGoogle;
            // With no store purchase, the transaction id, receipt and signature are all sent as
            // null, and no performance tracer is used.
            var response = await commerceGoogleApi.ThemeCommodityPurchasedAsync(
                new GoogleThemeCommodityPurchasedRequest
                {
                    ThemeCommoditySKUId = commoditySKUId,
                    TransactionId = null,
                    Receipt = null,
                    ReceiptSignature = null
                });
            return response.ThemeStatuses;
        }

        /// <summary>
        /// 無料スタンプセットを購入登録します。
        /// </summary>
        public async Task<StampSetStatusResponse[]> ActivateFreeStampSetAsync(StampSetCommoditySKUId commoditySKUId)
        {
            var commerceGoogleApi = new GarvivikApiClient(GarvivikApplication.Current.UserContext).CommerceGoogle;
            // Same null-filled request shape as the free theme path, sent to the stamp set
            // endpoint.
            var response = await commerceGoogleApi.StampSetCommodityPurchasedAsync(
                new GoogleStampSetCommodityPurchasedRequest
                {
                    StampSetCommoditySKUId = commoditySKUId,
                    TransactionId = null,
                    Receipt = null,
                    ReceiptSignature = null,
                });
            return response.StampSetStatuses;
        }

        /// <summary>
        /// 未処理の課金を有効化します。
        /// </summary>
        public async Task<RestorationResponseSet?> ActivateUnhandledPurchasesAsync()
        {
            // Any exception, from the billing client or from the server, is logged and turned into
            // null, the same result as having no unfinished purchases.
            try
            {
                var purchases = await _billing.HandleUnfinishedPurchasesAsync();
                // With nothing pending, no server request is made.
                if (purchases.IsEmpty())
                {
                    return null;
                }

                Logger.Info($"There are {purchases.Count} unhandled purchases.");

                var commerceGoogleApi = new GarvivikApiClient(GarvivikApplication.Current.UserContext).CommerceGoogle;
                // Receipts and signatures come from two Selects over the same list, so index i of
                // each array belongs to the same purchase; both must keep this order.
                var restorePurchasesResponse = await commerceGoogleApi.RestorePurchasesAsync(
                    new GoogleRestorePurchasesRequest
                    {
                        Receipts = purchases
                            .Select(x => new BillingReceipt(x.OriginalJson))
                            .ToArray(),
                        ReceiptSignatures = purchases
                            .Select(x => x.Signature)
                            .ToArray(),
                        Reason = RestorePurchasesReason.HandledByUnfinishedPurchases
                    });

                // The four status groups from the restore response are copied into the set
                // unchanged.
                return new RestorationResponseSet
                {
                    PlanStatuses = restorePurchasesResponse.PlanStatuses,
                    AdRemovalStatus = restorePurchasesResponse.AdRemovalStatus,
                    StampSetStatuses = restorePurchasesResponse.StampSetStatuses,
                    ThemeStatuses = restorePurchasesResponse.ThemeStatuses
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 購入情報を復元する。
        /// </summary>
        public async Task<RestorationResponseSet> RestorePurchasesAsync(RestorePurchasesReason reason)
        {
            // Unlike the unfinished-purchase path, an empty history is not checked for, so a
            // request with empty receipt and signature arrays is still sent.
            var purchaseHistoryRecords = await _billing.QueryPurchaseHistoryAsync();

            var commerceGoogleApi = new GarvivikApiClient(GarvivikApplication.Current.UserContext).CommerceGoogle;
            var response = await commerceGoogleApi.RestorePurchasesAsync(
                new GoogleRestorePurchasesRequest
                {
                    Receipts = purchaseHistoryRecords
                        .Select(x => new BillingReceipt(x.OriginalJson))
                        .ToArray(),
                    ReceiptSignatures = purchaseHistoryRecords
                        .Select(x => x.Signature)
                        .ToArray(),
                    Reason = RestorePurchasesReason.UserRequested,
                });

            Logger.Info("RestorePurchases api called.");
        
            // The log is flushed right after the restore call, so its entry is written out before
            // the method returns.
            Logger.FlushLog();
            return new RestorationResponseSet
            {
                PlanStatuses = response.PlanStatuses,
                AdRemovalStatus = response.AdRemovalStatus,
                StampSetStatuses = response.StampSetStatuses,
                ThemeStatuses = response.ThemeStatuses
            };
        }

        /// <summary>
        /// user_idをSHA256でエンコードし、キーワードに変換します。
        /// </summary>
        private static string Obfuscate(UserId userId)
        {
            // The id string is encoded as UTF-16 little-endian, where "ab" gives 4 bytes, then
            // hashed with SHA-256 to 32 bytes; Base64 of 32 bytes is always 44 characters ending
            // in one '='.
            var userIdString = userId.ToString();
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return Convert.ToBase64String(
                    sha256.ComputeHash(System.Text.Encoding.Unicode.GetBytes(userIdString)));
            }
        }

        /// <summary>
        /// user_client_idをSHA256でエンコードし、キーワードに変換します。
        /// </summary>
        private static string Obfuscate(UserClientId userClientId)
        {
            // Identical to the UserId overload except for the input type, so the result is also a
            // 44-character Base64 string.
            var userClientIdString = userClientId.ToString();
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                return Convert.ToBase64String(
                    sha256.ComputeHash(System.Text.Encoding.Unicode.GetBytes(userClientIdString)));
            }
        }

        public Task<GetPlanGuidancePageResponse> GetPlanGuidancePageAsync(
            GarvivikApiClient apiClient,
            GetPlanCommoditiesResponse commoditiesResponse,
            GetCurrentPlansResponse currentPlansResponse,
            GetBillingPlatformsResponse billingPlatformsResponse)
        {
            // The caller's API client is used instead of one built from the user context, and an
            // empty Google guidance request is sent.
            return apiClient.CommerceGoogle.GetPlanGuidancePageAsync(
                new GoogleGetPlanGuidancePageRequest());
        }
    }
}
