/*
 * Runs the onboarding flow as an overlay activity, showing one dialog per step of the view model's
 * CurrentStep from SetupView. Handlers registered in the constructor catch each dialog's result,
 * update settings, and call MoveToNextStepAsync, which leads to the next SetupView. While a step
 * is waiting on something outside SetupView, BlockNext is set and SetupView returns early: the
 * calendar permission request, the SmartPass dialog or the sticky notification bar dialog. The
 * calendar step may ask for OS permissions, whose answer arrives in OnRequestPermissionsResult.
 * The SmartPass step can open a web contents activity, whose outcomes come back as further
 * results. The nested classes build the dialogs and the analytics event used along the way.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using MessagePack;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Shared;
using Com.Airbnb.Lottie;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Theme = "@style/AppTheme.NoActionBar.NoVisual",
        Label = "",
        ScreenOrientation = ScreenOrientation.Landscape)]
    public class OnboardingActivity : OverlayActivityBase<OnboardingActivity.Args, OnboardingViewModel>
    {
        /// <summary>
        /// Request code for the calendar permission request made by the appeal handler;
        /// OnRequestPermissionsResult reacts only when it gets this code back.
        /// </summary>
        private const int _externalCalendarPermissionRequestCode = 0x0A;

        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// No layout resource id is given; every step is presented as a dialog from SetupView.
        /// </summary>
        protected override int LayoutResource => 0;
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;

        protected override OnboardingViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new OnboardingViewModel(lifecycle);
        }

        protected override void InitializeViewModel(OnboardingViewModel viewModel, Args args)
        {
            // Forget drops the task, so InitializeViewModel returns without waiting for
            // initialization to finish.
            viewModel.InitializeAsync().Forget();
        }

        public OnboardingActivity()
        {
            // Handles the calendar and free theme appeal dialogs; result.Parameter is the step the
            // dialog was created for in SetupView's default branch.
            this.RegisterOnViewResult<OnboardingAppealDialog.Result>(async result =>
            {
                switch (result.Parameter)
                {
                    case PlatformOnboardingSteps.AppealExternalCalendar:
                        var calendarService = PlatformGarvivikApplication.Current.CalendarProviderCalendarService;
                        if (result.IsCanceled)
                        {
                            await this.ViewModel.UpdateShowOSCalendarAsync(false);
                            calendarService.SetEnabled(false, CalendarProviderCalendarService.IsEnabled);
                        }
                        else if (calendarService.IsAuthorized)
                        {
                            await this.ViewModel.UpdateShowOSCalendarAsync(true);
                            calendarService.SetEnabled(true, !CalendarProviderCalendarService.IsEnabled);
                        }
                        else
                        {
                            // BlockNext makes SetupView do nothing while the permission prompt is
                            // up; returning skips the step advance below, which
                            // OnRequestPermissionsResult performs instead.
                            this.ViewModel.BlockNext();
                            this.RequestPermissions(
                                calendarService.RequiredPermissions.Select(x => x.Id).ToArray(),
                                _externalCalendarPermissionRequestCode);
                            return;
                        }

                        break;
                    case PlatformOnboardingSteps.AppealFreeTheme:
                        // Accepting opens the campaign activity; either way the break leads to the
                        // step advance below.
                        if (!result.IsCanceled) StartActivity(new FreeThemeCampaignActivity.Args().ToIntent(this));
                        break;
                }

                // Any step value not matched above also reaches this line and advances.
                await this.ViewModel.MoveToNextStepAsync(result.Parameter);
            });
            // Cancelling the SmartPass dialog still turns on the sticky bar and advances.
            // Accepting does not advance here; the step waits for one of the web contents results
            // handled below.
            this.RegisterOnViewResult<SmartPassDialog.SmartPassDialogResult>(async x =>
            {
                if (x.IsCanceled)
                {
                    EnableStickyNotificationBar();
                    await this.ViewModel.MoveToNextStepAsync(PlatformOnboardingSteps.AppealSmartPass);
                    return;
                }

                // A null result means the login contents could not be built, so the error dialog
                // is shown and the flow stays on this step.
                var contents = await WebContentsViewModel.SmartPassLoginContents.CreateAsync();
                if (contents == null)
                {
                    await SmartPassErrorResultDialog.Create(this).ShowOnRunningAsync(this, SetupViewCleanable);
                    return;
                }

                StartActivityForResult<WebContentsActivity>(new WebContentsActivity.Args(contents));
            });
            // After the error dialog or a dismissed web page, the current step is displayed again
            // so the user can retry or cancel.
            this.RegisterOnViewResult<SmartPassErrorResultDialog.Result >(_ =>
            {
                this.ViewModel.DisplayCurrentStepAsync().Forget();
            });
            
            this.RegisterOnViewResult<WebContentsActionHandler.Dissmiss>(_ =>
            {
                this.ViewModel.DisplayCurrentStepAsync().Forget();
            });
            
            // Success chains into the success dialog; its own result, handled next, stores the
            // flag and advances.
            this.RegisterOnViewResult<WebContentsActionHandler.EnableSmartPassResult>(_ =>
            {
                SmartPassSuccessDialog.Create(this).ShowOnRunningAsync(this, SetupViewCleanable).Forget();
            });

            this.RegisterOnViewResult<SmartPassSuccessDialog.Result>(async _ =>
            {
                // Records in volatile storage that the sticky bar was enabled through onboarding
                // before leaving the SmartPass step.
                PlatformGarvivikApplication.Current.PlatformVolatileStorage.Set(
                    PlatformVolatileStorage.Key.StickyNotificationBarOnboardingEnabled, true);
                await this.ViewModel.MoveToNextStepAsync(PlatformOnboardingSteps.AppealSmartPass);
            });

            // For a non-member, a SmartPass dialog shows the appeal dialog on top; OK opens the
            // appeal web page and closes the SmartPass dialog, Cancel leaves it open.
            this.RegisterOnViewResult<WebContentsActionHandler.SmartPassNotMemberResult>(_ =>
            {
                SmartPassDialog.Create<SmartPassAppealDialog.Result>(this, SmartPassAppealDialog.Create(this), x =>
                {
                    if (x.IsCanceled)
                    {
                        return SmartPassDialog.OnResultAfter.None;
                    }
                    StartActivityForResult<WebContentsActivity>(
                        new WebContentsActivity.Args(new WebContentsViewModel.SmartPassAppealContents()));

                    return SmartPassDialog.OnResultAfter.Close;
                }).ShowOnRunningAsync(this, SetupViewCleanable).Forget();
            });
            
            this.RegisterOnViewResult<WebContentsActionHandler.SmartPassAuthErrorResult>(_ =>
            {
                // Passing the error dialog as the nested dialog makes SmartPassDialog.OnResume
                // show it over the SmartPass dialog.
                SmartPassDialog.Create(this, SmartPassErrorResultDialog.Create(this))
                    .ShowOnRunningAsync(this, SetupViewCleanable).Forget();
            });
            
            this.RegisterOnViewResult<StickyNotificationBarDialog.StickyNotificationBarDialogResult>(
                async stickyNotificationBarDialogResult =>
                {
                    // Accepting enables the bar and advances; a cancel falls through to a second
                    // confirmation before the step can advance.
                    if (!stickyNotificationBarDialogResult.IsCanceled)
                    {
                        EnableStickyNotificationBar();
                        await this.ViewModel.MoveToNextStepAsync(PlatformOnboardingSteps.AppealStickyNotificationBar);
                        return;
                    }

                    var dialog = StickyNotificationBarDialog.Create<
                        StickyNotificationBarConfirmationDialog.Result>(
                        StickyNotificationBarConfirmationDialog.Create(),
                        async x =>
                        {
                            // Tracks "disabled" when the confirmation is accepted and "canceled"
                            // when it is cancelled.
                            PlatformGarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new StickyNotificationBarConfirmationResponded(!x.IsCanceled));
                            // Cancelling the confirmation keeps the dialog open with no step
                            // change; accepting advances without enabling the bar.
                            if (x.IsCanceled)
                            {
                                return StickyNotificationBarDialog.OnResultAfter.None;
                            }

                            await this.ViewModel.MoveToNextStepAsync(PlatformOnboardingSteps.AppealStickyNotificationBar);
                            return StickyNotificationBarDialog.OnResultAfter.Close;
                        });

                    // NOTE: ネイティブ処理の反映遅延対応
                    TimeSpan waitPerLoop = TimeSpan.FromMilliseconds(100);
                    TimeSpan maxWait = TimeSpan.FromSeconds(3);
                    
                    // ShowOnRunningAsync can return false, so it is retried every 100 ms while no
                    // more than 3 s have passed; that is about 30 tries, plus the final one after
                    // the loop.
                    Stopwatch timer = Stopwatch.StartNew();
                    while (timer.Elapsed <= maxWait)
                    {
                        bool shown = await dialog.ShowOnRunningAsync(this, SetupViewCleanable);
                        if (shown) return;
                        
                        await Task.Delay(waitPerLoop);
                    }
                    
                    bool lastShown = await dialog.ShowOnRunningAsync(this, SetupViewCleanable);

                    if (lastShown) return;

                    // If every try failed, a problem report is sent and the step advances anyway,
                    // so onboarding is not left stuck on a blocked step.
                    ProblemReport.Send(
                        ProblemReportCategory.ValidationError,
                        "ツールバー無効化の再確認ダイアログ表示に失敗しました。");
                    await this.ViewModel.MoveToNextStepAsync(PlatformOnboardingSteps.AppealStickyNotificationBar);
                });
        }

        /// <summary>
        /// Arguments for opening the activity, with Onboarding overlay priority.
        /// </summary>
        public class Args : OverlayActivityArgs<OnboardingActivity>
        {
            /// <summary>
            /// IgnoreMember keeps the computed Priority out of MessagePack serialization.
            /// </summary>
            [IgnoreMember]
            public override OverlayPriority Priority => OverlayPriority.Onboarding;

            [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
            public Args()
            {
            }

            /// <summary>
            /// Returns null when no onboarding is needed. Otherwise it tracks BeginOnboarding and
            /// returns new Args.
            /// </summary>
            public static async Task<Args> CreateIfNeededAsync(bool isFirstCallInView)
            {
                bool needed = await OnboardingViewModel.GetIsOnboardingNeededAsync(isFirstCallInView)
                    .ConfigureAwait(false);
                // No BeginOnboarding event is tracked on this path.
                if (!needed) return null;

                GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new BeginOnboarding());

                // ConfigureAwait(false) above may resume off the main thread, so control returns
                // to it before the Args is built and handed back.
                await UIDispatcher.OnMainThread();

                return new Args();
            }
        }

        /// <summary>
        /// Answers the calendar permission request. Denied permissions arrive as a dictionary, and
        /// an empty one means everything was granted.
        /// </summary>
        protected override void OnRequestPermissionsResult(
            int requestCode,
            IReadOnlyDictionary<AndroidPermission, AndroidPermissionState> deniedPermissions)
        {
            base.OnRequestPermissionsResult(requestCode, deniedPermissions);

            // The override returns void, so the awaited work lives in a local async function that
            // is started with Forget.
            async Task InternalHandleOnRequestPermissionsResultAsync()
            {
                switch (requestCode)
                {
                    case _externalCalendarPermissionRequestCode:
                        // E.g. two calendar permissions requested, one denied: the dictionary has
                        // one entry, isHavePermission is false, and OS calendar display is turned
                        // off.
                        bool isHavePermission = !deniedPermissions.Any();
                        await this.ViewModel.UpdateShowOSCalendarAsync(isHavePermission);
                        PlatformGarvivikApplication.Current.CalendarProviderCalendarService.SetEnabled(isHavePermission,
                            !(CalendarProviderCalendarService.IsEnabled == isHavePermission));
                        // The calendar step advances whether or not permission was granted.
                        await this.ViewModel.MoveToNextStepAsync(PlatformOnboardingSteps.AppealExternalCalendar);
                        break;
                }
            }

            InternalHandleOnRequestPermissionsResultAsync().Forget();
        }

        protected override void OnViewCreated()
        {
        }

        /// <summary>
        /// Shows the dialog for the current step, or finishes the activity once the step is None.
        /// </summary>
        protected override void SetupView(OnboardingViewModel viewModel)
        {
            // While blocked, a dialog or permission prompt is already pending, so nothing new is
            // shown.
            if (viewModel.IsNextBlock) return;
            switch (viewModel.CurrentStep)
            {
                case PlatformOnboardingSteps.None:
                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new FinishOnboarding());
                    Finish();
                    break;
                case PlatformOnboardingSteps.AppealSmartPass:
                    // Blocked before showing, so a later SetupView call does not open a second
                    // SmartPass dialog while its web flow runs.
                    viewModel.BlockNext();
                    SmartPassDialog.Create(this, null).ShowOnRunningAsync(this, SetupViewCleanable).Forget();
                    break;
                case PlatformOnboardingSteps.AppealStickyNotificationBar:
                    viewModel.BlockNext();
                    // A null nested dialog means only the plain appeal is shown; the confirmation
                    // variant is built by the constructor's handler.
                    StickyNotificationBarDialog.Create(null).ShowOnRunningAsync(this, SetupViewCleanable).Forget();
                    break;
                default:
                    // Only the calendar and free theme steps are accepted here; any other step
                    // makes OnboardingAppealDialog.Create throw ArgumentOutOfRangeException.
                    OnboardingAppealDialog
                        .Create(this, viewModel.CurrentStep)
                        .ShowOnRunningAsync(this, SetupViewCleanable)
                        .Forget();
                    break;
            }
        }

        /// <summary>
        /// Turns on the sticky notification bar service, marks the bar visible, then refreshes it
        /// so the change is applied.
        /// </summary>
        internal static void EnableStickyNotificationBar()
        {
            StickyNotificationBar.SetServiceEnabled(true);
            StickyNotificationBar.Instance.SetVisibility(true);
            StickyNotificationBar.Instance.RefreshVisibility();
        }

        // NOTE: オンボーディング機能の開放POP
        public class OnboardingAppealDialog : FeatureAppealDialog<PlatformOnboardingSteps>
        {
            /// <summary>
            /// Maps the step to its icon and its title, body, OK and NG strings, then builds the
            /// dialog with the nested Result type that the activity's appeal handler listens for.
            /// </summary>
            public static OnboardingAppealDialog Create(Context context, PlatformOnboardingSteps step)
            {
                var (imageResId, titleResId, bodyResId, okResId, ngResId) = step switch
                {
                    PlatformOnboardingSteps.AppealExternalCalendar => (Resource.Drawable.ic_calender,
                        Resource.String.confirm_feature_external_calendar_title,
                        Resource.String.confirm_feature_external_calendar_body,
                        Resource.String.confirm_feature_external_calendar_ok,
                        Resource.String.confirm_feature_external_calendar_ng),

                    PlatformOnboardingSteps.AppealFreeTheme => (Resource.Drawable.ic_theme,
                        Resource.String.confirm_feature_freetheme_title,
                        Resource.String.confirm_feature_freetheme_body,
                        Resource.String.confirm_feature_freetheme_ok,
                        Resource.String.confirm_feature_freetheme_ng),
                    _ => throw new ArgumentOutOfRangeException(nameof(step))
                };

                return Create<OnboardingAppealDialog, Result>(
                    step, imageResId, context.GetString(titleResId), context.GetString(bodyResId),
                    context.GetString(okResId), context.GetString(ngResId));
            }

            /// <summary>
            /// No tracking event type is given; StickyNotificationBarDialog overrides this with
            /// "toolbar".
            /// </summary>
            protected override string TrackingEventType => null;

            public new class Result : FeatureAppealDialog<PlatformOnboardingSteps>.AnonymousResult
            {
            }
        }

        /// <summary>
        /// SmartPass appeal dialog that can also host a nested dialog and start activities itself
        /// through IViewCaller.
        /// </summary>
        public class SmartPassDialog : OnboardingAppealDialog, IViewCaller
        {
            /// <summary>
            /// Set only by Create. While it is non-null, OnResume shows it every time the dialog
            /// resumes.
            /// </summary>
            private IGarvivikDialog _nestedDialog;

            public enum OnResultAfter
            {
                None,
                Close
            }

            public static SmartPassDialog Create(Context context, IGarvivikDialog nestedDialog)
            {
                var dialog = Create<SmartPassDialog, SmartPassDialogResult>(
                    PlatformOnboardingSteps.AppealSmartPass,
                    Resource.Drawable.ic_smartpass_new,
                    context.GetString(Resource.String.confirm_feature_last_title),
                    context.GetString(Resource.String.confirm_feature_last_body2),
                    context.GetString(Resource.String.confirm_feature_last_ok),
                    context.GetString(Resource.String.confirm_feature_last_ng2)
                );

                dialog._nestedDialog = nestedDialog;

                return dialog;
            }

            /// <summary>
            /// Also listens on this dialog for results of type T, usually from the nested dialog;
            /// the callback's Close dismisses this dialog, and None leaves it open.
            /// </summary>
            public static SmartPassDialog Create<T>(Context context, IGarvivikDialog nestedDialog,
                Func<T, OnResultAfter> onViewResult)
                where T : ViewResult
            {
                var dialog = Create(context, nestedDialog);

                dialog.RegisterOnViewResult<T>(x =>
                {
                    OnResultAfter onResultAfter = onViewResult(x);
                    if (onResultAfter == OnResultAfter.Close)
                    {
                        dialog.Dismiss();
                    }
                });

                return dialog;
            }

            public override void OnResume()
            {
                base.OnResume();

                if (_nestedDialog != null)
                {
                    _nestedDialog.ShowAsync(this).Forget();
                }
            }

            /// <summary>
            /// Shows another dialog with this dialog as its host.
            /// </summary>
            public Task ShowDialogAsync(IGarvivikDialog dialog)
            {
                return dialog.ShowAsync(this);
            }

            /// <summary>
            /// Starts the activity with a fixed request code of 0.
            /// </summary>
            public new void StartActivityForResult(Intent intent)
            {
                StartActivityForResult(intent, 0);
            }

            /// <summary>
            /// Its own result type, so the activity's SmartPass handler can tell it apart from
            /// plain appeal results.
            /// </summary>
            public new class SmartPassDialogResult : FeatureAppealDialog<PlatformOnboardingSteps>.AnonymousResult
            {
            }
        }

        public class SmartPassSuccessDialog : OkOnlyDialog
        {
            public static SmartPassSuccessDialog Create(Context context)
            {
                // Cancelable OK-only dialog; its Result makes the activity store the sticky bar
                // flag and advance.
                return Create<SmartPassSuccessDialog, Result>(
                    context.GetString(Resource.String.confirm_smartpass_sticky_bar_title),
                    context.GetString(Resource.String.confirm_smartpass_sticky_bar_body),
                    context.GetString(Resource.String.common_ok),
                    cancelable: true
                );
            }

            public new class Result : OkOnlyDialog<System.Reactive.Unit>.AnonymousResult
            {
            }
        }

        public class SmartPassErrorResultDialog : OkOnlyDialog
        {
            public static SmartPassErrorResultDialog Create(Context context)
            {
                // Cancelable OK-only dialog for a SmartPass failure; its Result makes the activity
                // show the current step again.
                return Create<SmartPassErrorResultDialog, Result>(
                    context.GetString(Resource.String.error_unexpected_title),
                    context.GetString(Resource.String.communication_error_result_error),
                    context.GetString(Resource.String.common_ok),
                    cancelable: true
                );
            }

            public new class Result : OkOnlyDialog<System.Reactive.Unit>.AnonymousResult
            {
            }
        }


        public class SmartPassAppealDialog : OkCancelDialog
        {
            public static SmartPassAppealDialog Create(Context context)
            {
                // OK/Cancel dialog shown over the SmartPass dialog for non-members; the callback
                // in the constructor handles its Result.
                return Create<SmartPassAppealDialog, Result>(
                    context.GetString(Resource.String.confirm_must_smartpass_title),
                    context.GetString(Resource.String.confirm_must_smartpass_body),
                    context.GetString(Resource.String.confirm_must_smartpass_ok),
                    context.GetString(Resource.String.confirm_must_smartpass_ng)
                );
            }

            public new class Result : OkCancelDialog<System.Reactive.Unit>.AnonymousResult
            {
            }
        }

        /// <summary>
        /// Sticky bar counterpart of SmartPassDialog, with its own layout, the "toolbar" tracking
        /// type, strings from Application.Context, and an async result callback.
        /// </summary>
        public class StickyNotificationBarDialog : OnboardingAppealDialog, IViewCaller
        {
            /// <summary>
            /// Shown again on every OnResume while it is non-null, as in SmartPassDialog.
            /// </summary>
            private IGarvivikDialog _nestedDialog;

            public enum OnResultAfter
            {
                None,
                Close
            }

            protected override int LayoutResource => Resource.Layout.OnboardingAppealStickyNotificationBarDialog;

            protected override string TrackingEventType => "toolbar";

            public static StickyNotificationBarDialog Create(IGarvivikDialog nestedDialog)
            {
                // Uses Application.Context instead of a passed Context, so it can be built from
                // SetupView with only a nested dialog.
                var dialog = Create<StickyNotificationBarDialog, StickyNotificationBarDialogResult>(
                    PlatformOnboardingSteps.AppealStickyNotificationBar,
                    Resource.Drawable.ic_smartphone_1, Application.Context.GetString(Resource.String.toolbar_confirm_title),
                    Application.Context.GetString(Resource.String.toolbar_confirm_body1),
                    Application.Context.GetString(Resource.String.toolbar_confirm_ok),
                    Application.Context.GetString(Resource.String.toolbar_confirm_ng)
                );

                dialog._nestedDialog = nestedDialog;
                return dialog;
            }

            /// <summary>
            /// The async callback is awaited before the dialog decides whether to dismiss, so the
            /// step can advance first.
            /// </summary>
            public static StickyNotificationBarDialog Create<T>(IGarvivikDialog nestedDialog,
                Func<T, Task<OnResultAfter>> onViewResult)
                where T : ViewResult
            {
                var dialog = Create(nestedDialog);

                // Registered on this dialog, so results of type T from the nested dialog reach the
                // callback.
                dialog.RegisterOnViewResult<T>(async x =>
                {
                    OnResultAfter onResultAfter = await onViewResult(x);
                    if (onResultAfter == OnResultAfter.Close)
                    {
                        dialog.Dismiss();
                    }
                });

                return dialog;
            }

            public override void OnResume()
            {
                base.OnResume();
                
                if (_nestedDialog != null)
                {
                    _nestedDialog.ShowAsync(this).Forget();
                }
            }

            public Task ShowDialogAsync(IGarvivikDialog dialog)
            {
                return dialog.ShowAsync(this);
            }

            // NOTE: IViewCaller
            public new void StartActivityForResult(Intent intent)
            {
                StartActivityForResult(intent, 0);
            }

            public new class StickyNotificationBarDialogResult : FeatureAppealDialog<PlatformOnboardingSteps>.AnonymousResult
            {
            }
        }

        public class StickyNotificationBarConfirmationDialog : OkCancelDialog
        {
            public static StickyNotificationBarConfirmationDialog Create()
            {
                // The fourth argument is null here, unlike SmartPassAppealDialog, which passes a
                // string for it.
                return Create<StickyNotificationBarConfirmationDialog, Result>(
                    Application.Context.GetString(Resource.String.toolbar_confirm_title2),
                    Application.Context.GetString(Resource.String.toolbar_confirm_body2),
                    Application.Context.GetString(Resource.String.toolbar_confirm_ok2),
                    null
                );
            }

            public new class Result : OkCancelDialog<System.Reactive.Unit>.AnonymousResult
            {
            }
        }

        /// <summary>
        /// Analytics event under the fixed key "toolbar_disable_confirmation", with a single
        /// "response" entry.
        /// </summary>
        private class StickyNotificationBarConfirmationResponded : IAnalyticsTrackEvent
        {
            private string ResponseString { get; }
            string IAnalyticsTrackEvent.Key => "toolbar_disable_confirmation";

            public StickyNotificationBarConfirmationResponded(bool disabled)
            {
                // true gives "disabled" and false gives "canceled"; the caller passes true when
                // the confirmation was accepted.
                ResponseString = disabled ? "disabled" : "canceled";
            }

            /// <summary>
            /// Builds a new dictionary on every read.
            /// </summary>
            IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata => new Dictionary<string, object>
            {
                { "response", ResponseString }
            };
        }
    }
}
