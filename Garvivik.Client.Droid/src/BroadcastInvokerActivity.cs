/*
 * Rebuilds a broadcast Intent from extras carried by an activity Intent, sends it as a broadcast
 * and then closes itself. GetActivityIntent copies the original intent's action, component, extras
 * and class name into extras on an intent aimed at this activity. When that intent launches the
 * activity, OnCreate calls GetOriginalIntent to reverse the mapping and broadcast the result, and
 * OnResume finishes the activity. The two static methods share the key constants, so a key changed
 * on one side only silently drops that part of the intent.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

using AndroidX.AppCompat.App;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// Intent の情報を BroadcastReceiver へ流す Activity。
    /// 
    /// PendingIntent には BroadcastReceiver を指定する手段がないので、
    /// TaskStackBuilder 経由で Activity として立ち上げて元の Intent をもとに BroadcastReceiver へ送信する。
    /// </summary>
    [Activity]
    public class BroadcastInvokerActivity : AppCompatActivity
    {
        private const string _classNameKey = "ClassName";
        /// <summary>
        /// nameof yields the literal "Action" here.
        /// </summary>
        private const string _actionKey = nameof(Action);
        private const string _componentPackageKey = "ComponentPackage";
        private const string _componentClassKey = "ComponentClass";
        private const string _extrasKey = "Extras";

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // With no launch intent there is nothing to forward; the activity still reaches
            // OnResume and finishes.
            if (Intent == null)
            {
                return;
            }

            try
            {
                // Failures such as a class name that Class.ForName cannot resolve are logged
                // instead of crashing the launch.
                var originalIntent = GetOriginalIntent(this, Intent);
                SendBroadcast(originalIntent);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to send broadcast.");
            }
        }

        public static Intent GetActivityIntent(Context context, Intent originalIntent)
        {
            var activityIntent = new Intent(context, typeof(BroadcastInvokerActivity));

            // The class name is recorded only for components in this app's own package; otherwise
            // a null extra is stored, which GetOriginalIntent skips.
            activityIntent.PutExtra(_classNameKey, originalIntent.Component?.PackageName == context.PackageName ? originalIntent.Component?.ClassName : null);
            var action = originalIntent.Action;
            if (action != null)
            {
                activityIntent.PutExtra(_actionKey, action);
            }
            var component = originalIntent.Component;
            if (component != null)
            {
                activityIntent.PutExtra(_componentPackageKey, component.PackageName);
                activityIntent.PutExtra(_componentClassKey, component.ClassName);
            }
            var extras = originalIntent.Extras;
            if (extras != null)
            {
                activityIntent.PutExtra(_extrasKey, extras);
            }

            return activityIntent;
        }

        private static Intent GetOriginalIntent(Context context, Intent intent)
        {
            var originalIntent = new Intent();
            var className = intent.GetStringExtra(_classNameKey);
            if (className != null)
            {
                // Class.ForName resolves the name in this app; when package and class extras are
                // also present, SetComponent below replaces this target.
                originalIntent.SetClass(context, Java.Lang.Class.ForName(className));
            }

            var actionKey = intent.GetStringExtra(_actionKey);
            if (actionKey != null)
            {
                originalIntent.SetAction(actionKey);
            }

            // The component is restored only when both the package and class extras exist.
            if (intent.GetStringExtra(_componentPackageKey) is { } componentPackage)
            {
                if (intent.GetStringExtra(_componentClassKey) is { } componentClass)
                {
                    originalIntent.SetComponent(new ComponentName(componentPackage, componentClass));
                }
            }

            var extras = intent.GetBundleExtra(_extrasKey);
            if (extras != null)
            {
                originalIntent.PutExtras(extras);
            }

            return originalIntent;
        }

        /// <summary>
        /// Finishing on resume keeps this activity from staying on screen after OnCreate has sent
        /// the broadcast.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            Finish();
        }
    }
}
