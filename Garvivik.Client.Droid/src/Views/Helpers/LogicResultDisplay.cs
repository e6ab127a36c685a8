/*
 * Turns a LogicResult into user feedback by choosing one of four display actions according to the
 * result's Description. It comes in two parallel variants, one for an AppCompatActivity caller and
 * one for a GarvivikFragmentBase caller. An Option bundles the actions for success, error, network
 * error and critical error, and Show reads it in a switch. Actions either push an app notification
 * or open an OK-only dialog. A dialog is shown at once if the host is resumed; otherwise it is
 * deferred until the Garvivik activity reports it is running.
 */
using Android.App;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public class LogicResultDisplay
    {
        /// <summary>
        /// OK-only dialog used by every alert action here; Create fills in the common OK button
        /// label from resources.
        /// </summary>
        public class LogicResultDialog : OkOnlyDialog
        {
            [UsedImplicitly]
            public class Result : OkOnlyDialog<Unit>.AnonymousResult
            {
            
            }
        
            public static LogicResultDialog Create(string title, string message)
                => LogicResultDialog.Create<LogicResultDialog, Result>(title, message, Application.Context.GetString(Resource.String.Common_OkButton), false);
        }
        
        /// <summary>
        /// Display actions and options for results raised from an activity; the caller itself
        /// supplies the lifecycle that is checked before showing a dialog.
        /// </summary>
        public static class WithActivity
        {
            /// <summary>
            /// Receives the result being displayed and the activity that raised it; actions that
            /// only notify ignore the activity.
            /// </summary>
            public delegate void DisplayingAction(LogicResult source, AppCompatActivity caller);

            public static class DisplayingActions
            {
                /// <summary>
                /// No-op action, also used by Show for a suppressed success and for unknown
                /// descriptions.
                /// </summary>
                public static DisplayingAction None { get; } = (_, _) => { };
                public static DisplayingAction NotifyInfo { get; } = (source, _) => GarvivikApplication.Current.GarvivikNotification.PushInfo(source.Message);
                public static DisplayingAction NotifyCritical { get; } = (source, _) => GarvivikApplication.Current.GarvivikNotification.PushCritical(source.Message);

                /// <summary>
                /// Shows source.Message in a dialog with no title, choosing between showing now,
                /// showing later or only logging.
                /// </summary>
                public static DisplayingAction ShowAlert { get; } = (source, caller) =>
                {
                    // A dialog is only shown directly while the activity is at least Resumed, so
                    // that it is not shown to a paused or stopped activity.
                    if (caller.Lifecycle.CurrentState.IsAtLeast(AndroidX.Lifecycle.Lifecycle.State.Resumed))
                    {
                        
                        (LogicResultDialog.Create(null, source.Message).ShowAsync(caller)).Forget();
                    }
                    else if (ThemeHelper.GetGarvivikActivity(caller) is { } garvivikActivity)
                    {
                        // FirstOrDefaultAsync takes the first true value of IsRunning; if the
                        // sequence ends without one it yields false, Where drops it and nothing is
                        // shown. The dialog is then opened on the main thread.
                        garvivikActivity.IsRunning.FirstOrDefaultAsync(x => x).Where(x => x).ObserveOnMainThread().Subscribe(_ => (LogicResultDialog.Create(null, source.Message).ShowAsync(caller)).Forget());
                    }
                    else
                    {
                        // With no resumed state and no Garvivik activity to wait on, the message
                        // is only logged and never shown.
                        Logger.Warn("Activity が Resumed でないため、ShowAlert に失敗しました: " + source.Message + " (Caller: " + caller.GetType().FullName + ")");
                    }
                };
                
                /// <summary>
                /// Same three-way choice as ShowAlert, but the dialog uses the fixed network-error
                /// title and message resources instead of source.Message, which only appears in the
                /// log line.
                /// </summary>
                public static DisplayingAction ShowNetworkAlert { get; } = (source, caller) =>
                {
                    if (caller.Lifecycle.CurrentState.IsAtLeast(AndroidX.Lifecycle.Lifecycle.State.Resumed))
                    {
                        (LogicResultDialog.Create(Resource.String.Common_Error_NetworkError_Title.S(), Resource.String.Common_Error_NetworkError_Message.S()).ShowAsync(caller)).Forget();
                    }
                    else if (ThemeHelper.GetGarvivikActivity(caller) is { } garvivikActivity)
                    {
                        garvivikActivity.IsRunning.FirstOrDefaultAsync(x => x).Where(x => x).ObserveOnMainThread().Subscribe(_ => (LogicResultDialog.Create(Resource.String.Common_Error_NetworkError_Title.S(), Resource.String.Common_Error_NetworkError_Message.S()).ShowAsync(caller)).Forget());
                    }
                    else
                    {
                        Logger.Warn("Activity が Resumed でないため、ShowNetworkAlert に失敗しました: " + source.Message + " (Caller: " + caller.GetType().FullName + ")");
                    }
                };
            }

            /// <summary>
            /// Four actions, one per result description that Show handles. The constructor is
            /// private, so instances come only from Default, Alert or Specific.
            /// </summary>
            public class Option
            {
                public DisplayingAction Success { get; }
                public DisplayingAction Error { get; }
                public DisplayingAction NetworkError { get; }
                public DisplayingAction Critical { get; }

                private Option(DisplayingAction success, DisplayingAction error, DisplayingAction networkError, DisplayingAction critical)
                {
                    Success = success;
                    Error = error;
                    NetworkError = networkError;
                    Critical = critical;
                }
                
                /// <summary>
                /// Notifications for success and error, dialogs for network and critical errors.
                /// Each read builds a new Option.
                /// </summary>
                public static Option Default => new Option(
                    DisplayingActions.NotifyInfo,
                    DisplayingActions.NotifyCritical,
                    DisplayingActions.ShowNetworkAlert,
                    DisplayingActions.ShowAlert
                );

                /// <summary>
                /// Dialogs for every kind, including success; success is still subject to
                /// handleSuccessMessage in Show.
                /// </summary>
                public static Option Alert => new Option(
                    DisplayingActions.ShowAlert,
                    DisplayingActions.ShowAlert,
                    DisplayingActions.ShowNetworkAlert,
                    DisplayingActions.ShowAlert
                );

                /// <summary>
                /// Any action left null falls back to the same choice Default makes, so
                /// Specific(error: ShowAlert) differs from Default only in the error action.
                /// </summary>
                public static Option Specific(DisplayingAction? success = null, DisplayingAction? error = null, DisplayingAction? networkError = null, DisplayingAction? critical = null)
                    => new Option
                    (
                        success ?? DisplayingActions.NotifyInfo,
                        error ?? DisplayingActions.NotifyCritical,
                        networkError ?? DisplayingActions.ShowNetworkAlert,
                        critical ?? DisplayingActions.ShowAlert
                    );
            }
        }

        /// <summary>
        /// Fragment counterpart of WithActivity with identical defaults; lifecycle and context are
        /// taken from the fragment's host activity.
        /// </summary>
        public static class WithFragment
        {
            public delegate void DisplayingAction(LogicResult source, GarvivikFragmentBase caller);

            public static class DisplayingActions
            {
                public static DisplayingAction None { get; } = (_, _) => { };
                public static DisplayingAction NotifyInfo { get; } = (source, _) => GarvivikApplication.Current.GarvivikNotification.PushInfo(source.Message);
                public static DisplayingAction NotifyCritical { get; } = (source, _) => GarvivikApplication.Current.GarvivikNotification.PushCritical(source.Message);

                public static DisplayingAction ShowAlert { get; } = (source, caller) =>
                {
                    // A fragment with no attached Activity gives null, which ?? turns into false,
                    // so the code falls through to the deferred path via caller.Context.
                    if (caller.Activity?.Lifecycle.CurrentState.IsAtLeast(AndroidX.Lifecycle.Lifecycle.State.Resumed) ?? false)
                    {
                        (LogicResultDialog.Create(null, source.Message).ShowAsync(caller)).Forget();
                    }
                    else if (ThemeHelper.GetGarvivikActivity(caller.Context) is { } garvivikActivity)
                    {
                        // The dialog is deferred until the first true IsRunning value, then shown
                        // on the main thread with the fragment as its owner.
                        garvivikActivity.IsRunning.FirstOrDefaultAsync(x => x).Where(x => x).ObserveOnMainThread().Subscribe(_ => (LogicResultDialog.Create(null, source.Message).ShowAsync(caller)).Forget());
                    }
                    else
                    {
                        Logger.Warn("Activity が Resumed でないため、ShowAlert に失敗しました: " + source.Message + " (Caller: " + caller.GetType().FullName + ")");
                    }
                };
                
                public static DisplayingAction ShowNetworkAlert { get; } = (source, caller) =>
                {
                    // Same resumed check as ShowAlert, with a detached fragment treated as not
                    // resumed.
                    if (caller.Activity?.Lifecycle.CurrentState.IsAtLeast(AndroidX.Lifecycle.Lifecycle.State.Resumed) ?? false)
                    {
                        (LogicResultDialog.Create(Resource.String.Common_Error_NetworkError_Title.S(), Resource.String.Common_Error_NetworkError_Message.S()).ShowAsync(caller)).Forget();
                    }
                    else if (ThemeHelper.GetGarvivikActivity(caller.Context) is { } garvivikActivity)
                    {
                        // Deferred network-error dialog built from the fixed title and message
                        // resources.
                        garvivikActivity.IsRunning.FirstOrDefaultAsync(x => x).Where(x => x).ObserveOnMainThread().Subscribe(_ => (LogicResultDialog.Create(Resource.String.Common_Error_NetworkError_Title.S(), Resource.String.Common_Error_NetworkError_Message.S()).ShowAsync(caller)).Forget());
                    }
                    else
                    {
                        Logger.Warn("Activity が Resumed でないため、ShowNetworkAlert に失敗しました: " + source.Message + " (Caller: " + caller.GetType().FullName + ")");
                    }
                };
            }

            /// <summary>
            /// Mirrors WithActivity.Option; the private constructor limits creation to the
            /// factories below.
            /// </summary>
            public class Option
            {
                public DisplayingAction Success { get; }
                public DisplayingAction Error { get; }
                public DisplayingAction NetworkError { get; }
                public DisplayingAction Critical { get; }

                private Option(DisplayingAction success, DisplayingAction error, DisplayingAction networkError, DisplayingAction critical)
                {
                    Success = success;
                    Error = error;
                    NetworkError = networkError;
                    Critical = critical;
                }
                
                /// <summary>
                /// Same mapping as the activity Default: notifications for success and error,
                /// dialogs for network and critical.
                /// </summary>
                public static Option Default => new Option(
                    DisplayingActions.NotifyInfo,
                    DisplayingActions.NotifyCritical,
                    DisplayingActions.ShowNetworkAlert,
                    DisplayingActions.ShowAlert
                );

                public static Option Alert => new Option(
                    DisplayingActions.ShowAlert,
                    DisplayingActions.ShowAlert,
                    DisplayingActions.ShowNetworkAlert,
                    DisplayingActions.ShowAlert
                );

                public static Option Specific(DisplayingAction? success = null, DisplayingAction? error = null, DisplayingAction? networkError = null, DisplayingAction? critical = null)
                    => new Option
                    (
                        success ?? DisplayingActions.NotifyInfo,
                        error ?? DisplayingActions.NotifyCritical,
                        networkError ?? DisplayingActions.ShowNetworkAlert,
                        critical ?? DisplayingActions.ShowAlert
                    );
            }
        }
        
        /// <summary>
        /// Dispatches on source.Description. A Success result is shown only when
        /// handleSuccessMessage is true, and any other description is ignored.
        /// </summary>
        public static void Show(LogicResult source, AppCompatActivity caller, WithActivity.Option option, bool handleSuccessMessage)
        {
            switch (source.Description)
            {
                case LogicResultDescription.Success:
                    (handleSuccessMessage ? option.Success : WithActivity.DisplayingActions.None).Invoke(source, caller);
                    break;
                case LogicResultDescription.Error:
                    option.Error.Invoke(source, caller);
                    break;
                case LogicResultDescription.NetworkError:
                    option.NetworkError.Invoke(source, caller);
                    break;
                case LogicResultDescription.CriticalError:
                    option.Critical.Invoke(source, caller);
                    break;
                // Descriptions outside the four handled ones run the no-op action.
                default:
                    WithActivity.DisplayingActions.None.Invoke(source, caller);
                    break;
            }
        }
        
        /// <summary>
        /// Fragment overload with the same dispatch rules as the activity overload.
        /// </summary>
        public static void Show(LogicResult source, GarvivikFragmentBase caller, WithFragment.Option option, bool handleSuccessMessage)
        {
            switch (source.Description)
            {
                case LogicResultDescription.Success:
                    (handleSuccessMessage ? option.Success : WithFragment.DisplayingActions.None).Invoke(source, caller);
                    break;
                case LogicResultDescription.Error:
                    option.Error.Invoke(source, caller);
                    break;
                case LogicResultDescription.NetworkError:
                    option.NetworkError.Invoke(source, caller);
                    break;
                case LogicResultDescription.CriticalError:
                    option.Critical.Invoke(source, caller);
                    break;
                default:
                    WithFragment.DisplayingActions.None.Invoke(source, caller);
                    break;
            }
        }
    }
}
