/*
 * Handles an internal, non-exported broadcast by calling
 * GarvivikActivityBase.TryStartActivityOnTop with the incoming intent. It also passes a callback
 * that starts BootstrapActivity as a fresh task and forwards any initial-content arguments carried
 * by that intent.
 */
using Android.App;
using Android.Content;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views;
using ContentActivity = Garvivik.Client.Droid.BootstrapActivity;

namespace Garvivik.Client.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class BringToFrontTransit : BroadcastReceiver
    {
        public const string ExtraInitialContentArgsForDirectStart = "InitialContentArgsForDirectStart";

        public override void OnReceive(Context context, Intent intent)
        {
            if (context is null) return;
            if (intent is null) return;

            Views.Infrastructures.GarvivikActivityBase.TryStartActivityOnTop(context, intent, () =>
            {
                var intentCont = new Intent(Application.Context, typeof(BootstrapActivity));
                // NewTask is required because the start comes from a non-activity context
                // (Application.Context). ClearTask drops any activities already in that task.
                intentCont.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

                if (intent.HasExtra(ExtraInitialContentArgsForDirectStart))
                {
                    // The arguments are read under this receiver's extra key and written back
                    // under ContentActivity.ExtraInitialContentArgs on the new intent.
                    var args = BundleSerializer.Get<Views.Infrastructures.IInitialContentFragmentArgs>(intent, BringToFrontTransit.ExtraInitialContentArgsForDirectStart);
                    BundleSerializer.Put(intentCont, ContentActivity.ExtraInitialContentArgs, args);
                }

                context!.StartActivity(intentCont);
            }, out var _);
        }
    }
}
