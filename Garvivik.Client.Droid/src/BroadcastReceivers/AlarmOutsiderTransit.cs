/*
 * Receives only this app's own broadcasts, since it is not exported, parses the intent into
 * outsider transition arguments and attempts the transition when both context and intent exist.
 */
#nullable enable
using Android.Content;

namespace Garvivik.Client.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class AlarmOutsiderTransit : BroadcastReceiver
    {
        public override void OnReceive(Context? context, Intent? intent)
        {
            if (context == null) return;
            if (intent == null) return;

            Views.Infrastructures.OutsiderTransitionArgs.FromIntent(intent).TransitIfPossible(context);
        }
    }
}
