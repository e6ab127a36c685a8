/*
 * Wraps the Google Play Billing library for the Android client. It connects to the billing
 * service, queries product details and purchase history, launches a purchase and acknowledges
 * completed purchases. The class is itself the connection listener and the purchase listener:
 * purchase callbacks are pushed into a Subject, and LaunchBillingFlow's wait pipeline filters that
 * stream by product and then acknowledges the match. Start must be called, and the connection must
 * finish setting up, before the detail, history and purchase calls, because each of them checks
 * IsReady and throws otherwise. One helper does all acknowledgement, and both the purchase wait
 * and the lock-guarded sweep of unfinished purchases use it.
 */
using Android. BillingClient. Api;
using Android. Content;
using Garvivik. Client. Diagnostics;
using Garvivik. Client. Infrastructures;
using Garvivik. Client. Reactive;
using Garvivik. Shared;
using Garvivik. Shared. Linq;
using Nito. AsyncEx;
using System;
using System. Collections. Generic;
using System. Linq;
using System. Reactive. Linq;
using System. Reactive. Subjects;
using System. Reactive. Threading. Tasks;
using System. Runtime. CompilerServices;
using System. Threading;
using System. Threading. Tasks;

namespace Garvivik. Client. Droid. Billing
{
    /// <summary>
    /// Derives from Java.Lang.Object so that the instance can be handed to the Java billing library
    /// as both listener interfaces.
    /// </summary>
    public class GoogleBillingClient : Java.Lang.Object, IBillingClientStateListener, IPurchasesUpdatedListener
    {
        /// <summary>
        /// The lock is static, so sweeps from every instance of this class run one at a time; a
        /// count of one makes it an awaitable mutex.
        /// </summary>
        private static readonly SemaphoreSlim _handleUnfinishedPurchasesLock = new SemaphoreSlim( 1, 1 );
        private readonly BillingClient _client;
        /// <summary>
        /// A plain Subject has no replay, so only a subscriber attached before a callback arrives
        /// receives that callback.
        /// </summary>
        private readonly Subject<PurchaseUpdate> _purchaseUpdates;

        public enum SkuType
        {
            Inapp = 0,
            Subs = 1,
        }

        /// <summary>
        /// An undefined enum value, such as a cast integer 2, throws here instead of reaching the
        /// request builder.
        /// </summary>
        private static string GetString( SkuType type ) => type switch
        {
            SkuType. Inapp => BillingClient. SkuType. Inapp,
            SkuType. Subs => BillingClient. SkuType. Subs,
            _ => throw new ArgumentOutOfRangeException( nameof( type ), type, null ),
        };

        public GoogleBillingClient( Context context )
        {
            _purchaseUpdates = new Subject<PurchaseUpdate>();

            // SetListener(this) routes purchase results to OnPurchasesUpdated. Pending purchases
            // are enabled, but HandlePurchaseAsync acknowledges only those in the Purchased state.
            _client = BillingClient. NewBuilder( context )
                                   . EnablePendingPurchases()
                                   . SetListener( this )
                                   . Build();
        }

        public void Start()
        {
            // An existing connection is ended first, so StartConnection begins a fresh one. Setup
            // finishes later in OnBillingSetupFinished, so IsReady can still be false right after
            // Start returns.
            if ( _client. IsReady )
                Stop();

            _client. StartConnection( this );
        }

        public void Stop()
        {
            _client. EndConnection();
        }

        /// <summary>
        /// Any non-Ok code throws through GetException, so an empty array means the service
        /// answered Ok but listed no matching products.
        /// </summary>
        public async Task< IReadOnlyList< SkuDetails > > QuerySkuDetailsAsync( SkuType type, IEnumerable< BillingProductId > productIds )
        {
            EnsureReady();

            var result = await _client. QuerySkuDetailsAsync( SkuDetailsParams. NewBuilder()
                                                                                . SetType( GetString( type ) )
                                                                                . SetSkusList( productIds. Select( x =>
                                                                                               {
                                                                                                   return BillingProductId. UnsafeGetValue( x );
                                                                                               } ). ToArray() )
                                                                                . Build() );

            if ( result. Result. ResponseCode != BillingResponseCode. Ok )
                throw GetException( result. Result. ResponseCode, result. Result. DebugMessage );

            return result. SkuDetails. ToArray();
        }

        public async Task< SkuDetails > QuerySkuDetailsAsync( SkuType                                type,
                                                              BillingProductId productId )
        {
            // FirstOrDefault yields null when the service lists no details for this id.
            var list = await QuerySkuDetailsAsync( type, new[] { productId } );

            return list. FirstOrDefault();
        }

        /// <summary>
        /// Acknowledges every Purchased, unacknowledged purchase of both types and returns only
        /// those whose acknowledgement succeeded. Unlike the detail and history queries, this
        /// method does not call EnsureReady.
        /// </summary>
        public async Task< IReadOnlyList< Purchase > > HandleUnfinishedPurchasesAsync()
        {
            // Serializes sweeps so that two sweeps never send the same unacknowledged purchase for
            // acknowledgement at the same time.
            await _handleUnfinishedPurchasesLock. WaitAsync();

            try
            {
                // A null result or null list becomes an empty array, so a missing answer for one
                // type does not stop the other type from being processed.
                var inappPurchases = _client. QueryPurchases( BillingClient. SkuType. Inapp )?. PurchasesList ?? Array. Empty< Purchase >();
                var subsPurchases = _client. QueryPurchases( BillingClient. SkuType. Subs )?. PurchasesList ?? Array. Empty< Purchase >();
                var purchases = inappPurchases. Concat( subsPurchases ). ToArray();

                Logger.Info( "Purchases:\n" + purchases. Select( x =>
                             {
                                 return $"{x.Sku} at {x.PurchaseTime}: {x.PurchaseToken} ({x.OrderId})";
                             } ). JoinString( "\n" ) );

                // Pending and already acknowledged purchases are dropped. For example, from three
                // purchases where one is pending and one is acknowledged, only the third is
                // handled.
                var unfinishedPurchases = purchases. Where( x =>
                                             {
                                                 return ( x. PurchaseState == PurchaseState. Purchased )
                                                     && !x. IsAcknowledged;
                                             } ). ToArray();

                // Returns the empty array early, which also skips the second log entry.
                if ( unfinishedPurchases. IsEmpty() )
                    return unfinishedPurchases;

                Logger.Info( "Unfinished purchases:\n" + unfinishedPurchases. Select( x =>
                             {
                                 return $"{x.Sku} at {x.PurchaseTime}: {x.PurchaseToken} ({x.OrderId})";
                             } ). JoinString( "\n" ) );

                // Acknowledgements run concurrently, and each result is paired with its purchase.
                // For example, two purchases with one failed acknowledgement return a single
                // purchase.
                var results = await Task. WhenAll( unfinishedPurchases. Select( async x =>
                {
                    return (x, await HandlePurchaseAsync( x ));
                } ) );

                return results. Where( x => x. Item2 ). Select( x => x. Item1 ). ToArray();
            }
            finally
            {
                // Releasing in finally frees the lock even when a query or acknowledgement throws.
                _handleUnfinishedPurchasesLock. Release();
            }
        }

        /// <summary>
        /// Fetches history for both product types concurrently and flattens the records. A non-Ok
        /// result is reported but not thrown, so records from the other type still come back.
        /// </summary>
        public async Task< IReadOnlyList< PurchaseHistoryRecord > > QueryPurchaseHistoryAsync()
        {
            Logger.Info( $"QueryPurchaseHistoryAsync started." );
            Logger.FlushLog();

            var skuTypes = new[] { BillingClient. SkuType. Inapp, BillingClient. SkuType. Subs };

            EnsureReady();

            Logger. Info( $"BillingClient is ready." );
            Logger.FlushLog();

            var results = await skuTypes. Select( async x =>
                                              {
                                                  // Each result is paired with its type so that logs
                                                  // and reports can name the type that failed.
                                                  return (x, await _client. QueryPurchaseHistoryAsync( x ));
                                              } )
                                        . WhenAll();

            Logger.Info( $"PurchaseHistory count {results?. Length}" );
            Logger.FlushLog();

            foreach ( var (skuType, result) in results )
            {
                if ( result. Result. ResponseCode != BillingResponseCode. Ok )
                {
                    // A problem report goes out only when a non-Ok code comes with no records; a
                    // non-Ok answer that still carries records is only logged.
                    if ( result. PurchaseHistoryRecords. IsEmpty() )
                    {
                        ProblemReport. Send( ProblemReportCategory. RestorePurchases,
                                             $"Abnormal result returned from Google Play ({skuType}): {result.Result.ResponseCode}: {result.Result.DebugMessage}" );
                    }
                }

                Logger.Info( $"Result for {skuType} = {result.Result.ResponseCode}; records:\n" +
                             result. PurchaseHistoryRecords. Select( x =>
                             {
                                 return $"  {x.Sku} at {x.PurchaseTime}: {x.PurchaseToken}";
                             } ). JoinString( "\n" ) );
                Logger.FlushLog();
            }

            return results. SelectMany( x => x. Item2. PurchaseHistoryRecords ). ToArray();
        }

        /// <summary>
        /// The launch result only tells whether the purchase screen opened. The purchase itself
        /// arrives later through OnPurchasesUpdated, so the returned task waits for it instead of
        /// completing here.
        /// </summary>
        public Task< Purchase > LaunchBillingFlow( SkuDetails sku,
                                                   string     obfuscatedAccountId,
                                                   string     obfuscatedProfileId )
        {
            EnsureReady();

            Logger.Info( $"Launching billing flow: Sku={sku.Sku} Type={sku.Type}" );

            var result = _client. LaunchBillingFlow(
                PlatformGarvivikApplication. Current. CurrentActivity. Value,
                BillingFlowParams. NewBuilder()
                                 . SetSkuDetails( sku )
                                 . SetObfuscatedAccountId( obfuscatedAccountId )
                                 . SetObfuscatedProfileId( obfuscatedProfileId )
                                 . Build() );

            switch ( result. ResponseCode )
            {
                case BillingResponseCode. Ok:
                {
                    return WaitGrantedPurchase( sku, TimeSpan.FromMinutes( 1 ) );
                }

                default:
                {
                    throw GetException( result. ResponseCode, result. DebugMessage );
                }
            }
        }

        /// <summary>
        /// Turns the purchase stream into a one-shot task. A non-Ok update fails the task, updates
        /// for other products are skipped, and the first matching purchase whose acknowledgement
        /// succeeds completes it.
        /// </summary>
        private async Task< Purchase > WaitGrantedPurchase( SkuDetails sku, TimeSpan timeout )
        {
            // One fallback stream serves both Timeout calls, so either timeout fails the task with
            // the same commerce exception.
            var exception = Observable. Throw< Purchase >( new ClientCommerceException( "購入確認が完了しませんでした。アプリの次回起動時に再度確認されます。" ) );

            return await _purchaseUpdates. SelectMany( x =>
                                           {
                                               switch ( x. Code )
                                               {
                                                   case BillingResponseCode. Ok:
                                                       return Observable. Return( x );

                                                   // The error is raised before the product filter, so
                                                   // a non-Ok update fails the wait even when it
                                                   // belongs to another product.
                                                   default:
                                                       // Inside this lambda, CallerMemberName supplies
                                                       // WaitGrantedPurchase as the method name.
                                                       var exception = GetException( x. Code, null );
                                                       return Observable. Throw< PurchaseUpdate >( exception );
                                               }
                                           } ). Select( x =>
                                           {
                                               return x. Purchase;
                                           } ). WhereNotNull< Purchase >(). Where( x =>
                                       {
                                           return x. Sku == sku. Sku;
                                       } ). Timeout( timeout, exception ). SelectMany( x =>
                                       {
                                           // Acknowledges each matching purchase. A false result
                                           // is filtered out below, so the wait keeps listening
                                           // until another match succeeds or a timeout fires.
                                           return Observable. FromAsync( async () =>
                                           {
                                               return (x, await HandlePurchaseAsync( x ));
                                           } );
                                       } ). Where( x =>
                                       {
                                           return x. Item2;
                                       } ). Select( x =>
                                       {
                                           return x. Item1;
                                       } ). Take( 1 ). Timeout( timeout, exception ). ToTask();
        }

        private void EnsureReady()
        {
            // Guards each Play request except the unfinished-purchase sweep, throwing a commerce
            // exception with a user-facing retry message.
            if ( !_client. IsReady )
                throw new ClientCommerceException( "Playストアとの通信に失敗しました。しばらく経ってから再度お試しください。" );
        }

        /// <summary>
        /// CallerMemberName fills in the calling method, for example QuerySkuDetailsAsync, so both
        /// the warning and the exception name the call that failed.
        /// </summary>
        private static Exception GetException( BillingResponseCode responseCode,
                                               string              debugMessage,
                                               [ CallerMemberName ] string method = "" )
        {
            Logger.Warn( $"{method} failed with '{responseCode}': {debugMessage}" );

            return new GoogleBillingException( method, responseCode, debugMessage );
        }

        void IBillingClientStateListener. OnBillingSetupFinished( BillingResult result )
        {
            // Only logs the outcome; unlike a disconnect, a failed setup starts no new connection
            // attempt.
            if ( result. ResponseCode == BillingResponseCode. Ok )
            {
                Logger.Info( "Connected to Google Play Service." );
            }
            else
            {
                Logger.Warn( $"Google Play connection failed with '{result.ResponseCode}': {result.DebugMessage}" );
            }
        }

        void IBillingClientStateListener. OnBillingServiceDisconnected()
        {
            Logger.Info( "Disconnected from Google Play Service." );

            // Reconnects at once, so later calls can pass EnsureReady again after setup completes.
            _client. StartConnection( this );
        }

        /// <summary>
        /// Code is the response code of the whole callback batch; Purchase is null when a failure
        /// arrives without a purchase list.
        /// </summary>
        private readonly struct PurchaseUpdate
        {
            public BillingResponseCode Code { get; }
            public Purchase Purchase { get; }

            public PurchaseUpdate( BillingResponseCode code, Purchase purchase = null )
            {
                Code = code;
                Purchase = purchase;
            }
        }

        void IPurchasesUpdatedListener.OnPurchasesUpdated( BillingResult result, IList< Purchase > purchases )
        {
            // An Ok batch with no purchases emits nothing. A failure with no list still emits one
            // update without a purchase, so a waiting LaunchBillingFlow fails instead of timing
            // out; for example, a null list with UserCanceled emits one UserCanceled update.
            if ( result. ResponseCode == BillingResponseCode. Ok )
            {
                if ( ( purchases == null ) || purchases. IsEmpty() )
                    return;

                foreach ( var purchase in ( IEnumerable< Purchase > ) purchases )
                    _purchaseUpdates. OnNext( new PurchaseUpdate( result. ResponseCode, purchase ) );
            }
            else
            {
                if ( purchases == null )
                {
                    _purchaseUpdates. OnNext( new PurchaseUpdate( result. ResponseCode ) );
                }
                else
                {
                    foreach ( var purchase in ( IEnumerable< Purchase > ) purchases )
                        _purchaseUpdates. OnNext( new PurchaseUpdate( result. ResponseCode, purchase ) );
                }
            }
        }

        /// <summary>
        /// Returns true when the purchase was already acknowledged or is acknowledged now. Pending
        /// and other states, and failed acknowledgements, return false so that callers keep only
        /// confirmed purchases.
        /// </summary>
        private async Task< bool > HandlePurchaseAsync( Purchase purchase )
        {
            if ( purchase. PurchaseState == PurchaseState. Purchased )
            {
                if ( purchase. IsAcknowledged )
                {
                    Logger.Warn( $"{purchase.OrderId} was already acknowledged" );
                    return true;
                }

                var result = await _client. AcknowledgePurchaseAsync(
                    AcknowledgePurchaseParams. NewBuilder()
                                              . SetPurchaseToken( purchase. PurchaseToken )
                                              . Build() );

                if ( result. ResponseCode == BillingResponseCode. Ok )
                    return true;

                Logger.Warn( $"AcknowledgePurchase failed with '{result.ResponseCode}': {result.DebugMessage}" );
            }

            return false;
        }
    }
}
