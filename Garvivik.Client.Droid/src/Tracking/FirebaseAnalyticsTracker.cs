/*
 * Reports analytics and crashes to Firebase. The constructor initializes the Firebase app, sets
 * Crashlytics keys and hooks the process-wide unhandled-exception event so such exceptions are
 * recorded. It keeps the unsubscribe action in a SerialDisposable, which Dispose runs. The Track
 * methods send user identity, user properties read from the application's user context, and events
 * to Analytics or Crashlytics. Event metadata is turned into a Bundle, and value types without a
 * matching setter fall back to BundleSerializer bytes.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Content;
using Android.OS;
using Firebase;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Shared;
using Java.Lang;

namespace Garvivik.Client.Droid.Tracking
{
    /// <summary>
    /// Firebase Analytics を利用したトラッカーの具象クラスです。
    /// </summary>
    public class FirebaseAnalyticsTracker : IAnalyticsTracker, IDisposable
    {
        private readonly FirebaseAnalytics _analytics;
        /// <summary>
        /// Holds the action that detaches the unhandled-exception handler; disposing it runs that
        /// action once.
        /// </summary>
        private readonly SerialDisposable _disposable = new SerialDisposable();

        /// <summary>
        /// Firebase Analytics を利用したトラッカーの具象クラスを初期化します。
        /// </summary>
        /// <param name="context">コンテキスト。</param>
        public FirebaseAnalyticsTracker(Context context)
        {
            // Runs first so the default Firebase app exists before the Crashlytics and Analytics
            // instances are fetched below.
            FirebaseApp.InitializeApp(context);

            // NOTE: Firebase Crashlytics の設定値にクライアントバージョンを持たせます。
            FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);
            FirebaseCrashlytics.Instance.SetCustomKey("version", "4.1.12");
            FirebaseCrashlytics.Instance.SetCustomKey("build_number", "21072802");
            FirebaseCrashlytics.Instance.SetCustomKey("package_name", context.PackageName);

            // The unsubscribe action is stored before subscribing, so Dispose always has a way to
            // detach the handler added on the next line.
            _disposable.Disposable = Disposable.Create(() => AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionTrackingHandler);
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionTrackingHandler;

            _analytics = FirebaseAnalytics.GetInstance(context);
        }

        /// <summary>
        /// ユーザー ID 変更時に呼び出されることを想定しています。
        /// </summary>
        public void TrackUserIdChanged(UserId userId)
        {
            var userIdValue = UserId.UnsafeGetValue(userId).ToString();
            // The same string is sent to Analytics and Crashlytics, so both reports refer to one
            // user.
            _analytics.SetUserId(userIdValue);
            FirebaseCrashlytics.Instance.SetUserId(userIdValue);
        }

        /// <summary>
        /// ユーザークライアント ID 変更時に呼び出されることを想定しています。
        /// </summary>
        public void TrackUserClientIdChanged(UserClientId userClientId)
        {
            var userClientIdValue = UserClientId.UnsafeGetValue(userClientId).ToString();
            FirebaseCrashlytics.Instance.SetCustomKey("UserClientId", userClientIdValue);
        }

        /// <summary>
        /// アプリケーションのユーザープロパティ変更時に呼び出されることを想定しています。
        /// </summary>
        public void TrackUserPropertyChanged()
        {
            // Before the user context is initialized the call does nothing, so properties are sent
            // only by a call made after initialization.
            if (!GarvivikApplication.Current.HasUserContextInitialized) return;
            var userContext = GarvivikApplication.Current.UserContext;

            // Note: 固有の文字列値で送信するものは、文字数に制限があるため注意が必要（36 文字まで）
            // https://firebase.google.com/docs/analytics/user-properties?hl=ja
            _analytics.SetUserProperty("registered", userContext.RegistrationType.Value.ToString());
            // Each property is sent as the ToString text of its value.
            _analytics.SetUserProperty("plan", userContext.PlanStatus.CurrentPlan.Value.Grade.ToString());
            _analytics.SetUserProperty("announcement_enabled", userContext.UserClientPreference.AnnouncementEnabled.Value.ToString());
            _analytics.SetUserProperty("promotion_enabled", userContext.UserClientPreference.PromotionEnabled.Value.ToString());
            _analytics.SetUserProperty("ad_removal_purchased", userContext.UserIsAdHidden.Value.ToString());
            _analytics.SetUserProperty("smartpass_subscriber", PlatformGarvivikApplication.Current.IsSmartPass().ToString());
        }

        /// <summary>
        /// アナリティクスイベントトラック時に呼び出されることを想定しています。
        /// </summary>
        public void TrackEvent(IAnalyticsTrackEvent @event)
        {
            // Metadata goes through ToBundle, which picks a typed Bundle setter for each value.
            _analytics.LogEvent(@event.Key, ToBundle(@event.Metadata));
        }

        /// <summary>
        /// メタデータを <see cref="Bundle"/> に変換します。
        /// </summary>
        private static Bundle ToBundle(IReadOnlyDictionary<string, object> metadata)
        {
            // The capacity hint is the metadata count, since each entry adds one key.
            var bundle = new Bundle(metadata.Count);
            foreach (var (key, value) in metadata)
                switch (value)
                {
                    // Type patterns match the boxed runtime type exactly, so for example a short
                    // or decimal value matches none of these cases and reaches default.
                    case bool booleanValue:
                        bundle.PutBoolean(key, booleanValue);
                        break;
                    case double doubleValue:
                        bundle.PutDouble(key, doubleValue);
                        break;
                    case float floatValue:
                        bundle.PutFloat(key, floatValue);
                        break;
                    case int intValue:
                        bundle.PutInt(key, intValue);
                        break;
                    case long longValue:
                        bundle.PutLong(key, longValue);
                        break;
                    case string stringValue:
                        bundle.PutString(key, stringValue);
                        break;
                    default:
                        // Logged so unexpected metadata types show up. The value is then stored as
                        // MessagePack bytes through the Bundle Put extension, with T as object.
                        Logger.Warn($"Fallback serialization: '{key}' : {value.GetType()}");
                        bundle.Put(key, value);
                        break;
                }

            return bundle;
        }

        /// <summary>
        /// 内在することで管理しているものを強制的に解放します。
        /// </summary>
        public void Dispose() => _disposable.Dispose();

        /// <summary>
        /// Static, so the delegate added in the constructor and the one removed on dispose compare
        /// equal without capturing this tracker.
        /// </summary>
        internal static void UnhandledExceptionTrackingHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // Only System.Exception instances are recorded, converted to a Java Throwable for
            // Crashlytics. System is spelled out because Java.Lang is also imported and declares
            // its own Exception.
            if (e.ExceptionObject is System.Exception ex) FirebaseCrashlytics.Instance.RecordException(Throwable.FromException(ex));
        }
    }
}
