/*
 * Routes navigation to "outsider" and overlay screens, either from intents redelivered to
 * OnNewIntent or from direct calls, checking the caller chain's permission before starting
 * anything. The static TryStartActivityOnTop overloads hand an activation intent to the app's
 * current or topmost activity, or start a screen directly when no task is found.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Fragment.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public abstract partial class GarvivikActivityBase
    {
        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);

            // A successful transition sets HasPendingOutsider; the dispatch at the end clears it
            // again once the UI dispatcher runs it, so it is true only briefly after OnNewIntent.
            if (intent?.Action == "jp.co.garvivik.ActionTryTransitToOutsider")
            {
                var transitArgs = OutsiderTransitionArgs.FromIntent(intent);
                if (TryTransitToOutsider(transitArgs)) HasPendingOutsider = true;
            }

            if (intent?.Action == "jp.co.garvivik.ActionTransitToOverlay")
            {
                var transitArgs = OverlayActivityArgs.GetArgsOrNull(intent);
                if (transitArgs == null)
                {
                    // Missing overlay arguments end the method early, so the reset below is
                    // skipped on this path.
                    Logger.Warn($"{nameof(TransitToOverlay)} が呼ばれましたが Intent に引数情報がなかったので遷移できませんでした。");
                    return;
                }

                if (TransitToOverlay(transitArgs)) HasPendingOutsider = true;
            }

            UIDispatcher.DispatchAndForget(() => HasPendingOutsider = false, true);
        }

        /// <summary>
        /// An Ignore permission logs and returns false without starting anything; any other
        /// permission proceeds to TransitToOutsider.
        /// </summary>
        public bool TryTransitToOutsider([NotNull] OutsiderTransitionArgs args)
        {
            if (CanTransitToOutsider(args) == OutsiderTransitionPermission.Ignore)
            {
                Logger.Info($"Ignore outsider transition from `{GetType().Name}` to `{args.ActivityArgs.GetType().Name}`.");
                return false;
            }

            return TransitToOutsider(args);
        }

        /// <summary>
        /// Returns whether the transition happened; overrides can replace the plain StartActivity.
        /// </summary>
        protected virtual bool TransitToOutsider(OutsiderTransitionArgs args)
        {
            StartActivity(args.ActivityArgs.ToIntent(this));
            return true;
        }

        public virtual bool TransitToOverlay([NotNull] OverlayActivityArgs args)
        {
            // Overlay arguments that are also IOutsider go through the permission check; all
            // others start directly.
            if (args is IOutsider outsider) return TryTransitToOutsider(new OutsiderTransitionArgs(outsider, args));
            StartActivity(args.ToIntent(this));
            return true;
        }

        /// <summary>
        /// Wraps the args as a direct start with NewTask, ClearTop and ResetTaskIfNeeded, needed
        /// because context may not be an activity.
        /// </summary>
        public static bool TryStartActivityOnTop(Context? context, Intent? activationIntent, ActivityArgs directStartArgs, out ComponentName? topActivity)
        {
            if (context == null)
            {
                topActivity = null;
                return false;
            }

            return TryStartActivityOnTop(
                context,
                activationIntent,
                () => context.StartActivity(directStartArgs.ToIntent(context).SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ResetTaskIfNeeded)),
                out topActivity);
        }

        /// <summary>
        /// Tries in order: the app's current GarvivikActivityBase, then the system's top task, then
        /// a direct start when there is no top task. The intent is re-targeted with SingleTop and
        /// ClearTop so an existing instance receives it through OnNewIntent. activationIntent must
        /// be non-null on every path that does not return early.
        /// </summary>
        public static bool TryStartActivityOnTop(Context? context, Intent? activationIntent, Action directStartActivity, out ComponentName? topActivity)
        {
            if (context == null)
            {
                topActivity = null;
                return false;
            }

            if (PlatformGarvivikApplication.Current.CurrentActivity.Value is GarvivikActivityBase activity)
            {
                topActivity = activity.ComponentName;
                activationIntent!
                    .SetComponent(topActivity)
                    .SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
                activity.StartActivity(activationIntent);
                return true;
            }


            var activityManager = ActivityManager.FromContext(context);
            var topTask = activityManager?.GetTopTask();
            if (topTask == null)
            {
                topActivity = null;
                directStartActivity();
                return true;
            }

            // topActivity is reported even when the method then returns false because the top
            // activity is not a GarvivikActivityBase.
            topActivity = topTask.TaskInfo?.TopActivity;
            if (activityManager == null || activityManager.TopActivityIsAssignableTo(typeof(GarvivikActivityBase)) == false) return false;

            activationIntent!
                .SetComponent(topActivity)
                .SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);

            if (PlatformGarvivikApplication.Current.CurrentActivity.Value is BroadcastInvokerActivity broadcastInvokerActivity)
            {
                broadcastInvokerActivity.StartActivity(activationIntent);
                return true;
            }
            else
            {
                try
                {
                    // If starting through the top task throws, the exception is logged and the
                    // direct start is used instead; the method still returns true.
                    topTask.StartActivity(context, activationIntent, null);
                }
                catch (Exception e)
                {
                    Logger.Info(Logger.StringifyException("topTaskの起動に失敗したので、直接起動を試します", e));
                    directStartActivity();
                }

                return true;
            }
        }
    }
}
