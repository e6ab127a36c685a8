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
    }
}
