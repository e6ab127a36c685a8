/*
 * Broadcast receiver that the scheduled alarms fire into. It rebuilds the notification entry from
 * the received intent and passes it, with the context, to the same alarm handler that
 * PlatformNotifier uses for queued notifications in the foreground.
 */
using Android.Content;
using Android.Runtime;
using System.Diagnostics.CodeAnalysis;

namespace Garvivik.Client.Droid.Notifications
{
    /// <summary>
    /// インテント発火後（ユーザーが適切な時間を過ぎた時に発火する）に呼び出されます。
    /// Android 10 以降はバックグラウンドからのアクティビティを開始することが出来ないため、
    /// このレシーバからアクティビティを開始しようとすると、Xiaomi等で Activity not found のエラーが
    /// 発生するため、次の項で通知が表示されます。
    /// ブロードキャストレシーバが起動している間、すべての定期的なバックグラウンド実行の開始が一時停止されます。
    /// https://developer.android.com/guide/components/broadcasts?hl=ja#PrepareManifest
    /// </summary>
    [BroadcastReceiver(Enabled = true)]
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    public class NotificationReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context? context, Intent? intent)
        {
            if (context == null) { return; }
            if (intent == null) { return; }

            // An intent without a readable entry is ignored, just like a null context or intent.
            var entry = PlatformNotificationEntry.FromIntentOrNull(intent);
            if (entry == null) { return; }
            
            AlarmHandler.Handle(entry, context);
        }
    }
}
