/*
 * Carries a billing failure's calling method, response code and debug text as a commerce
 * exception. Its message is a user-facing text chosen from the response code, and both
 * constructors choose it the same way; the second also keeps an inner exception.
 */
using Android. BillingClient. Api;
using Garvivik. Client. Infrastructures;
using Newtonsoft. Json;
using System;

namespace Garvivik. Client. Droid. Billing
{
    public class GoogleBillingException : ClientCommerceException
    {
        /// <summary>
        /// Holds the caller name that GetException supplies through CallerMemberName.
        /// </summary>
        public string Method { get; }
        public BillingResponseCode ResponseCode { get; }
        /// <summary>
        /// Can be null, because WaitGrantedPurchase passes null for failed purchase updates.
        /// </summary>
        public string DebugMessage { get; }

        public GoogleBillingException( string method, BillingResponseCode responseCode, string debugMessage )
            : base( GetMessage( responseCode ) )
        {
            Method = method;
            ResponseCode = responseCode;
            DebugMessage = debugMessage;
        }

        public GoogleBillingException( string method, BillingResponseCode responseCode, string debugMessage, Exception innerException )
            : base( GetMessage( responseCode ), innerException )
        {
            Method = method;
            ResponseCode = responseCode;
            DebugMessage = debugMessage;
        }

        /// <summary>
        /// Several codes share one generic retry text. Any code not listed, including Ok, falls to
        /// the default branch, so every code gets a message.
        /// </summary>
        private static string GetMessage(BillingResponseCode responseCode) => responseCode switch
        {
            BillingResponseCode. ServiceTimeout or BillingResponseCode. ServiceDisconnected => "Playストアとの通信に失敗しました。しばらく経ってから再度お試しください。",
            BillingResponseCode. FeatureNotSupported                                        => "このデバイスでは購入できません。",
            BillingResponseCode. UserCanceled                                               => "購入をキャンセルしました。",
            BillingResponseCode. ServiceUnavailable                                         => "通信に失敗しました。ネットワーク接続を確認してから再度お試しください。",
            BillingResponseCode. BillingUnavailable                                         => "購入に失敗しました。しばらく経ってから再度お試しください。",
            BillingResponseCode. ItemUnavailable                                            => "このアイテムは現在購入することができません。",
            BillingResponseCode. DeveloperError                                             => "購入に失敗しました。しばらく経ってから再度お試しください。",
            BillingResponseCode. Error                                                      => "購入に失敗しました。しばらく経ってから再度お試しください。",
            BillingResponseCode. ItemAlreadyOwned                                           => "既にこのアイテムを購入しています。購入情報を反映するため、設定画面のアプリ情報メニューから以前購入したアイテムの復元をお試しください。",
            _                                                                               => "購入に失敗しました。しばらく経ってから再度お試しください。",
        };
    }
}
