/*
 * Calls AlarmNotifier.ReregisterAll on device boot, quick boot or an update of this package, the
 * broadcasts it filters for; context and intent are unused, so nulls need no check.
 */
#nullable enable
using Android.App;
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Notifications;

namespace Garvivik.Client.Droid.BroadcastReceivers
{
    [UsedImplicitly]
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[]
    {
        Intent.ActionBootCompleted,
        Intent.ActionMyPackageReplaced,
        "android.intent.action.QUICKBOOT_POWERON",
    })]
    public class AlarmResurrector : BroadcastReceiver
    {
        public override void OnReceive(Context? context, Intent? intent)
        {
            new AlarmNotifier().ReregisterAll();
        }
    }
}
