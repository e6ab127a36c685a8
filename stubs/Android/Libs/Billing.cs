// Stands in for Google Play Billing (Android.BillingClient.Api). There is no store on the host:
// the connection reports billing unavailable, queries answer no products and no purchases, and a
// purchase flow cannot start. Nothing is ever paid.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.BillingClient.Api
{
    public enum BillingResponseCode
    {
        ServiceTimeout = -3, FeatureNotSupported = -2, ServiceDisconnected = -1, Ok = 0, UserCanceled = 1, ServiceUnavailable = 2,
        BillingUnavailable = 3, ItemUnavailable = 4, DeveloperError = 5, Error = 6, ItemAlreadyOwned = 7, ItemNotOwned = 8, NetworkError = 12,
    }

    public enum PurchaseState { UnspecifiedState = 0, Purchased = 1, Pending = 2 }

    public sealed class BillingResult : Java.Lang.Object
    {
        internal BillingResult(BillingResponseCode code, string message) { ResponseCode = code; DebugMessage = message; }
        public BillingResponseCode ResponseCode { get; }
        public string DebugMessage { get; }
        internal static BillingResult Unavailable() => new BillingResult(BillingResponseCode.BillingUnavailable, "Billing is not available on this host.");
    }

    public interface IBillingClientStateListener : IJavaObject
    {
        void OnBillingSetupFinished(BillingResult result);
        void OnBillingServiceDisconnected();
    }

    public interface IPurchasesUpdatedListener : IJavaObject
    {
        void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases);
    }

    public class Purchase : Java.Lang.Object
    {
        /// <summary>
        /// The JSON is stored without parsing, so Sku, OrderId and the other fields stay unset
        /// unless given by initializer, where the Play Billing class reads them from the JSON.
        /// </summary>
        public Purchase(string jsonPurchaseInfo, string signature) { OriginalJson = jsonPurchaseInfo; Signature = signature; }
        public string OriginalJson { get; }
        public string Signature { get; }
        public string Sku { get; init; }
        public string OrderId { get; init; }
        public string PackageName { get; init; }
        public long PurchaseTime { get; init; }
        public string PurchaseToken { get; init; }
        public PurchaseState PurchaseState { get; init; }
        public bool IsAcknowledged { get; init; }
    }

    public class PurchaseHistoryRecord : Java.Lang.Object
    {
        public PurchaseHistoryRecord(string jsonPurchaseInfo, string signature) { OriginalJson = jsonPurchaseInfo; Signature = signature; }
        public string OriginalJson { get; }
        public string Signature { get; }
        public string Sku { get; init; }
        public long PurchaseTime { get; init; }
        public string PurchaseToken { get; init; }
    }

    public class SkuDetails : Java.Lang.Object
    {
        /// <summary>
        /// The JSON is kept unparsed here too and bad JSON throws nothing, unlike the library,
        /// which parses it and throws JSONException.
        /// </summary>
        public SkuDetails(string jsonSkuDetails) { OriginalJson = jsonSkuDetails; }
        public string OriginalJson { get; }
        public string Sku { get; init; }
        public string Type { get; init; }
        public string Title { get; init; }
        public string Description { get; init; }
        public string Price { get; init; }
    }

    public sealed class SkuDetailsParams : Java.Lang.Object
    {
        public IList<string> SkusList { get; private set; }
        public string SkuType { get; private set; }
        public static Builder NewBuilder() => new Builder();
        public sealed class Builder : Java.Lang.Object
        {
            readonly SkuDetailsParams p = new();
            public Builder SetSkusList(IList<string> skusList) { p.SkusList = skusList; return this; }
            public Builder SetType(string type) { p.SkuType = type; return this; }
            /// <summary>
            /// This returns the builder's single instance, so setters called after Build change
            /// parameters already built; the library builds a new object on each call.
            /// </summary>
            public SkuDetailsParams Build() => p;
        }
    }

    public sealed class BillingFlowParams : Java.Lang.Object
    {
        public SkuDetails SkuDetails { get; private set; }
        public static Builder NewBuilder() => new Builder();
        public sealed class Builder : Java.Lang.Object
        {
            readonly BillingFlowParams p = new();
            public Builder SetSkuDetails(SkuDetails skuDetails) { p.SkuDetails = skuDetails; return this; }
            public Builder SetObfuscatedAccountId(string id) => this;
            public Builder SetObfuscatedProfileId(string id) => this;
            public BillingFlowParams Build() => p;
        }
    }

    public sealed class AcknowledgePurchaseParams : Java.Lang.Object
    {
        public string PurchaseToken { get; private set; }
        public static Builder NewBuilder() => new Builder();
        public sealed class Builder : Java.Lang.Object
        {
            readonly AcknowledgePurchaseParams p = new();
            public Builder SetPurchaseToken(string purchaseToken) { p.PurchaseToken = purchaseToken; return this; }
            public AcknowledgePurchaseParams Build() => p;
        }
    }

    public sealed class ConsumeParams : Java.Lang.Object
    {
        public string PurchaseToken { get; private set; }
        public static Builder NewBuilder() => new Builder();
        public sealed class Builder : Java.Lang.Object
        {
            readonly ConsumeParams p = new();
            public Builder SetPurchaseToken(string purchaseToken) { p.PurchaseToken = purchaseToken; return this; }
            public ConsumeParams Build() => p;
        }
    }

    public sealed class QuerySkuDetailsResult
    {
        internal QuerySkuDetailsResult(BillingResult result, IList<SkuDetails> skuDetails) { Result = result; SkuDetails = skuDetails; }
        public BillingResult Result { get; }
        public IList<SkuDetails> SkuDetails { get; }
    }

    public sealed class QueryPurchaseHistoryResult
    {
        internal QueryPurchaseHistoryResult(BillingResult result, IList<PurchaseHistoryRecord> records) { Result = result; PurchaseHistoryRecords = records; }
        public BillingResult Result { get; }
        public IList<PurchaseHistoryRecord> PurchaseHistoryRecords { get; }
    }

    public sealed class ConsumeResult
    {
        internal ConsumeResult(BillingResult result, string token) { BillingResult = result; PurchaseToken = token; }
        public BillingResult BillingResult { get; }
        public string PurchaseToken { get; }
    }

    public sealed class PurchasesResult : Java.Lang.Object
    {
        internal PurchasesResult(BillingResult result, IList<Purchase> purchases) { BillingResult = result; PurchasesList = purchases; }
        public BillingResult BillingResult { get; }
        public BillingResponseCode ResponseCode => BillingResult.ResponseCode;
        public IList<Purchase> PurchasesList { get; }
    }

    /// <summary>The store client: every request answers billing unavailable.</summary>
    public abstract class BillingClient : Java.Lang.Object
    {
        public static class SkuType { public const string Inapp = "inapp"; public const string Subs = "subs"; }

        public static Builder NewBuilder(Context context) => new Builder(context);

        public abstract bool IsReady { get; }
        public abstract void StartConnection(IBillingClientStateListener listener);
        public abstract void EndConnection();
        public abstract BillingResult IsFeatureSupported(string feature);
        public abstract BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams @params);
        public abstract PurchasesResult QueryPurchases(string skuType);
        public abstract Task<QuerySkuDetailsResult> QuerySkuDetailsAsync(SkuDetailsParams @params);
        public abstract Task<QueryPurchaseHistoryResult> QueryPurchaseHistoryAsync(string skuType);
        public abstract Task<BillingResult> AcknowledgePurchaseAsync(AcknowledgePurchaseParams @params);
        public abstract Task<ConsumeResult> ConsumeAsync(ConsumeParams @params);

        public sealed class Builder : Java.Lang.Object
        {
            readonly Context context;
            IPurchasesUpdatedListener listener;
            internal Builder(Context context) { this.context = context; }
            public Builder EnablePendingPurchases() => this;
            public Builder SetListener(IPurchasesUpdatedListener listener) { this.listener = listener; return this; }
            /// <summary>
            /// The context is never used, and the listener is kept but never called, so
            /// OnPurchasesUpdated does not fire.
            /// </summary>
            public BillingClient Build() => new HostBillingClient(listener);
        }
    }

    sealed class HostBillingClient : BillingClient
    {
        readonly IPurchasesUpdatedListener listener;
        public HostBillingClient(IPurchasesUpdatedListener listener) { this.listener = listener; }
        public override bool IsReady => false;
        public override void StartConnection(IBillingClientStateListener l) => new Handler(Looper.MainLooper).Post(() => l.OnBillingSetupFinished(BillingResult.Unavailable()));
        public override void EndConnection() { }
        public override BillingResult IsFeatureSupported(string feature) => BillingResult.Unavailable();
        public override BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams @params) => BillingResult.Unavailable();
        public override PurchasesResult QueryPurchases(string skuType) => new PurchasesResult(BillingResult.Unavailable(), new List<Purchase>());
        public override Task<QuerySkuDetailsResult> QuerySkuDetailsAsync(SkuDetailsParams @params) => Task.FromResult(new QuerySkuDetailsResult(BillingResult.Unavailable(), new List<SkuDetails>()));
        public override Task<QueryPurchaseHistoryResult> QueryPurchaseHistoryAsync(string skuType) => Task.FromResult(new QueryPurchaseHistoryResult(BillingResult.Unavailable(), new List<PurchaseHistoryRecord>()));
        public override Task<BillingResult> AcknowledgePurchaseAsync(AcknowledgePurchaseParams @params) => Task.FromResult(BillingResult.Unavailable());
        public override Task<ConsumeResult> ConsumeAsync(ConsumeParams @params) => Task.FromResult(new ConsumeResult(BillingResult.Unavailable(), @params.PurchaseToken));
    }
}
