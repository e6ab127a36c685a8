using Android.Content;
using Android.OS;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Exported = false, Enabled = true)]
    public partial class OutsiderTransit : BroadcastReceiver
    {
        /// <summary>
        /// Wraps the activity args in OutsiderTransitionArgs and builds the broadcast. With null
        /// options the one-argument Create is used, so its defaults apply.
        /// </summary>
        public static Intent CreateBroadcast<T>(Context context, T activityArgs, OutsiderTransitionOptions? options = null) where T : ActivityArgs, IOutsider
        {
            return CreateBroadcast(context, options is null ? OutsiderTransitionArgs.Create(activityArgs) : OutsiderTransitionArgs.Create(activityArgs, options));
        }

        /// <summary>
        /// The transition's intent, addressed to this receiver.
        /// </summary>
        public static Intent CreateBroadcast(Context context, OutsiderTransitionArgs outsiderTransitionArgs)
        {
            return outsiderTransitionArgs.ToIntent().SetComponent(new ComponentName(context, Java.Lang.Class.FromType(typeof(OutsiderTransit))));
        }

        /// <summary>
        /// Options of this receiver's kind perform the transition their own way; other or no
        /// options open the screen on top when possible.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            if (context == null || intent == null) return;

            var outsiderTransitionArgs = OutsiderTransitionArgs.FromIntent(intent);
            if (outsiderTransitionArgs.TransitionOptions is OutsiderTransitionOptions options)
            {
                options.HandleTransition(context, outsiderTransitionArgs);
            }
            else
            {
                outsiderTransitionArgs.TransitIfPossible(context);
            }
        }
    }
}
