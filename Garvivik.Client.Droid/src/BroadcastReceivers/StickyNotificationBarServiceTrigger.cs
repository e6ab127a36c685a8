/*
 * Starts or refreshes the sticky notification-bar service with default arguments when the device
 * boots, the app package is replaced, or the clock, time zone or date changes; a null context or
 * intent is ignored.
 */
using Android.App;
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Notifications;

namespace Garvivik.Client.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Enabled = true), IntentFilter(new[] { Intent.ActionBootCompleted, Intent.ActionMyPackageReplaced, Intent.ActionTimeSet, Intent.ActionTimezoneChanged, "android.intent.action.QUICKBOOT_POWERON", Intent.ActionDateChanged })]
    [UsedImplicitly]
    public class StickyNotificationBarServiceTrigger : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (context is null) return;
            if (intent is null) return;

            StickyNotificationBar.Instance.StartOrUpdateService(StickyNotificationBar.Args.Default);
        }
    }
}
