/*
 * Schedules WidgetUpdateWorker on boot, quick boot, a package update, a manual time change, a time
 * zone change or a date change. Nothing is scheduled unless HasEnabledWidget reports an enabled
 * widget.
 */
#nullable enable
using Android.App;
using Android.Appwidget;
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Workers;

namespace Garvivik.Client.Droid.BroadcastReceivers
{
    [UsedImplicitly]
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[]
    {
        Intent.ActionBootCompleted,
        Intent.ActionMyPackageReplaced,
        Intent.ActionTimeSet,
        Intent.ActionTimezoneChanged,
        "android.intent.action.QUICKBOOT_POWERON",
        "android.intent.action.DATE_CHANGED",
    })]
    public class WidgetUpdateWorkerTrigger : BroadcastReceiver
    {
        public override void OnReceive(Context? context, Intent? intent)
        {
            if (context == null) return;

            AppWidgetManager? widgetManager = AppWidgetManager.GetInstance(context);
            if (widgetManager == null) return;

            if (GarvivikWidgetBase.HasEnabledWidget(widgetManager, context))
            {
                // A date change gets a one-time request with system-default parameters. A null
                // intent or action makes this comparison false, so those cases fall through to
                // Start.
                if (intent?.Action == "android.intent.action.DATE_CHANGED")
                {
                    WidgetUpdateWorker.OneTimeRequest(context, WidgetUpdateWorker.OneTimeRequestParameters.FromSystemDefault);
                }
                else
                {
                    WidgetUpdateWorker.Start(context);
                }
            }
        }
    }
}
