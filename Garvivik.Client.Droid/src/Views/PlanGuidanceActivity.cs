/*
 * Shows the plan guidance web page in a WebView and turns custom-scheme navigations from that page
 * into in-app actions or plan purchases. Once the view model is prepared, SetupView loads its
 * endpoint. When the page finishes, the client passes the view model's payload to the page's
 * updateViews function and closes the loading indicator. A purchase request goes through
 * PurchasePlan, which may first show a plan change dialog; the dialog results registered in the
 * constructor then continue into PurchasePlanCore. PurchasePlanCore buys the commodity and
 * finishes the activity with a PlanGuidanceResult carrying the chosen id, or returns the id
 * without buying when the activity was opened with IsExpired.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using MessagePack;
using AndroidX.AppCompat.App;
using JetBrains.Annotations;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.WebKit;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics;
using static Garvivik.Client.Logics.Procedures.Miscellaneous.PlanGuidance;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using AndroidX.Annotations;
using ActionSheetItem = Garvivik.Client.Droid.Views.DescriptableActionSheetDialog.Item;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_plan_guidance", ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class PlanGuidanceActivity : ViewModelActivityBase<PlanGuidanceActivity.Args, PlanGuidanceViewModel>
    {
        /// <summary>
        /// IsExpired makes PurchasePlanCore return the chosen id without purchasing, and IsModal
        /// selects the toolbar button; the Key attributes number their serialized members.
        /// </summary>
        public new class Args : ActivityArgs<PlanGuidanceActivity>
        {
            [Key(1)]
            public bool IsExpired { get; set; }

            [Key(2)]
            public bool IsModal { get; set; }
        }

        /// <summary>
        /// Returned to the caller by Close, which always sets IsCanceled to false and Result to Ok.
        /// </summary>
        [MessagePackObject]
        public class PlanGuidanceResult : ViewResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }
            [Key(1)]
            public PlanCommodityId PlanCommodityId { get; set; }
        }

        /// <summary>
        /// Runs the WebContentsAction parsed from each garvivik-inner URL the page navigates to.
        /// </summary>
        private readonly WebContentsActionHandler _handler;
        /// <summary>
        /// Progress indicator shown in OnViewCreated and disposed by CloseIndicator, after either
        /// the page finishes or the commodities fail to load; it is reset to null so a second close
        /// does nothing.
        /// </summary>
        private IDisposable? _initialLoading;
        private WebView _webView;

        protected override bool RequireApplicationStarted => false;

        /// <summary>
        /// A modal presentation gets a back button and any other presentation gets a close button;
        /// with no arguments the comparison is false, so Close is used.
        /// </summary>
        protected override ToolbarType ToolbarType =>
            Arguments?.IsModal == true
                ? ToolbarType.Back
                : ToolbarType.Close;
        
        protected override bool RequireReloadOnResumed => false;

        protected override int LayoutResource => Resource.Layout.activity_plan_guidance;

        public PlanGuidanceActivity()
        {
            _handler = new WebContentsActionHandler(this);
            var applicationInfo = Android.App.Application.Context.ApplicationInfo;
            // Remote debugging of the WebView contents is turned on only when the application info
            // carries the Debuggable flag.
            WebView.SetWebContentsDebuggingEnabled(
                applicationInfo != null && (applicationInfo.Flags & ApplicationInfoFlags.Debuggable) != 0);

            // On the first OnCreate only, this waits until Prepared emits true, then reads
            // Commodities each time and tracks a Shop analytics event with the tracking category
            // of the first successful result.
            OnCreateAsObservable
                .FirstAsync(x => x.IsFirstCall)
                .SelectMany(_ => ViewModel.Prepared.Where(x => x))
                .Select(_ => ViewModel.Commodities)
                .FirstAsync(x => x.IsSucceeded)
                .SubscribeWeakWithLogging(commoditiesResult =>
                {
                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new Shop(commoditiesResult.Value.TrackingCategory));
                })
                .AddTo(LifetimeCleanable);


            // 他画面の結果を捕捉します。
            // 処理が特殊なので、ファクトリーやArgsでのコールバック登録までに時間がかかる場合には、
            // コンストラクタで処理を記載します。

            UrlHelper.RegisterCustomTabsResultAction(this);


            // The dialog carries the target commodity id as its parameter, so agreeing goes
            // straight into the purchase without running PurchasePlan's checks again.
            this.RegisterOnViewResult<PlanChangeDialog.Result>(
                x =>
                {
                    if (x.IsCanceled)
                    {
                        // キャンセルボタンの処理
                        return;
                    }

                    PurchasePlanCore(x.Parameter).Forget();
                });

            this.RegisterOnViewResult<PremiumPlanChangeDialog.Result>(
                x =>
                {
                    if (x.IsCanceled)
                    {
                        // キャンセルボタンの処理
                        return;
                    }

                    // The index follows the order of the items built in PurchasePlan: 0 opens the
                    // store's subscription management page in a custom tab, 1 buys the chosen
                    // plan, and 2, the cancel item, matches no case and does nothing.
                    switch (x.SelectedIndex)
                    {
                        case 0:
                            UrlHelper.OpenUrlUsingCustomTabsAsync("https://play.google.com/store/account/subscriptions", this)
                                .Forget();
                            break;
                        case 1:
                            PurchasePlanCore(x.Parameter).Forget();
                            break;
                    }
                });
        }

        protected override PlanGuidanceViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new PlanGuidanceViewModel(lifecycle);

        protected override void InitializeViewModel(PlanGuidanceViewModel viewModel, Args args)
        {
            // Started without awaiting; the page is loaded later in SetupView, not here.
            viewModel.InitializeAsync().Forget();
        }

        protected override void OnViewCreated()
        {
            // Stays visible until CloseIndicator runs, after the page finishes loading or after
            // the commodities fail.
            _initialLoading = ProgressIndicatorDialog
                .Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                .Show(this);

            _webView = FindViewById<WebView>(Resource.Id.webview);
            _webView.SetWebViewClient(new PlanGuidanceClient(this));
            // JavaScript must stay enabled because OnPageFinished calls updateViews in the page;
            // with caching off, each load fetches the page again.
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.CacheMode = CacheModes.NoCache;
        }

        protected override void SetupView(PlanGuidanceViewModel viewModel)
        {
            // When the commodities failed, the page is never loaded and OnPageFinished never runs,
            // so the indicator has to be closed here before the error dialog appears.
            if (!viewModel.Commodities.IsSucceeded)
            {
                CloseIndicator();
                ErrorDialog.Create(this, string.Empty, viewModel.Commodities.ErrorMessage).ShowOnRunningAsync(this, SetupViewCleanable).Forget();
                return;
            }

            _webView.LoadUrl(viewModel.Endpoint);
        }

        /// <summary>
        /// The id is the host of a garvivik-purchase-plan URL. Unknown or already activated
        /// commodities are ignored. A current plan status with the default Reason shows an error
        /// instead of buying. When the current plan's commodity is known and its grade is not
        /// Basic, two cases show a dialog: moving from an obsolete commodity to a Premium plan, or
        /// a different billing platform. Every other case buys at once.
        /// </summary>
        private void PurchasePlan(string rawPlanCommodityId)
        {
            var planCommodityId = new PlanCommodityId(int.Parse(rawPlanCommodityId));

            if (ViewModel.PlanCommodities == null) { return; }
            if (!ViewModel.PlanCommodities.TryGetValue(planCommodityId, out var commodity)) { return; }

            if (commodity.IsActivated)
            {
                // 利用すでにアクティベートしている場合

                return;
            }


            // 以下、未アクティベートの場合


            var planStatus = ViewModel.PlanStatuses.FirstOrDefault();

            if (planStatus != null)
            {
                // 他デバイスで決済を実施した場合
                if (planStatus.Reason == default(PlanAssignmentReason))
                {
                    ErrorDialog
                        .Create(this, string.Empty, GetString(Resource.String.miscellaneous_payment_already_isExist))
                        .ShowAsync(this)
                        .Forget();
                    return;
                }

                // Looked up by the status's plan id, and used only for its grade and display name
                // in the dialogs below.
                var currentPlan = GarvivikApplication.Current.Plans[planStatus.PlanId];

                if (planStatus.PlanCommodityId != null)
                {
                    if (ViewModel.PlanCommodities.TryGetValue(planStatus.PlanCommodityId.Value, out var currentCommodity) &&
                        currentPlan.Grade != PlanGrade.Basic)
                    {
                        // 以下どちらかの条件を満たす場合

                        // ・課金プラットフォームが異なる場合
                        // ・有効な新プラン(=Gradeがプレミアム)があり、購入しようとしているプランが旧プランの場合

                        if (currentCommodity.IsObsolete && GarvivikApplication.Current.Plans[commodity.PlanId].Grade == PlanGrade.Premium)
                        {
                            // The order of the three items defines the SelectedIndex values that
                            // the constructor's PremiumPlanChangeDialog handler switches on.
                            PremiumPlanChangeDialog
                                .Create("", String.Format(GetString(Resource.String.runner_modal_premium_plan_change_confirmation_description),
                                        planStatus.ValidUntil.ToString("M月d日"), currentPlan.DisplayName),
                                    new[]
                                    {
                                        new ActionSheetItem { MainText = GetString(Resource.String.payment_change_user_to_google) },
                                        // 旧プランリンク
                                        new ActionSheetItem { MainText = GetString(Resource.String.payment_change_premium_to_business) },
                                        new ActionSheetItem { MainText = GetString(Resource.String.common_cancel) },
                                    },
                                    planCommodityId
                                ).ShowAsync(this)
                                .Forget();
                            return;
                        }

                        // For example, if the current commodity is billed on platform A and the
                        // target on platform B, the dialog names platform A from
                        // ViewModel.Platforms, along with the expiry date and the current plan's
                        // name.
                        if (commodity.BillingPlatformId != currentCommodity.BillingPlatformId)
                        {
                            var billingPlatformInfo = ViewModel.Platforms[currentCommodity.BillingPlatformId];
                            PlanChangeDialog
                                .Create(this, "",
                                    string.Format(GetString(Resource.String.common_modal_plan_change_confirmation_description),
                                        planStatus.ValidUntil.ToString("M月d日"),
                                        billingPlatformInfo.Name,
                                        currentPlan.DisplayName),
                                    planCommodityId
                                ).ShowAsync(this)
                                .Forget();
                            return;
                        }
                    }
                }
            }

            PurchasePlanCore(planCommodityId).Forget();
        }

        private async Task PurchasePlanCore(PlanCommodityId id)
        {
            // The expired path returns the id as a successful result without purchasing anything.
            if (Arguments?.IsExpired == true)
            {
                // サブスクリプション管理画面のボタンから遷移した場合
                // 課金はしない↓
                // サブスクリプション管理画面のキャンセル状態の解除はできません
                Close(id);
                return;
            }

            OperationResult result;
            // The purchase indicator is disposed when the using block ends, so it is already gone
            // before the outcome message appears. An id unknown to the view model returns silently
            // and leaves the activity open.
            using (await ProgressIndicatorDialog
                .Create(ProgressIndicatorDialog.ProgressKind.Purchase)
                .ShowAsync(this))
            {
                if (ViewModel.PlanCommodities == null) { return; }
                if (!ViewModel.PlanCommodities.TryGetValue(id, out var commodity)) { return; }

                result = await ViewModel.PurchasePlan(commodity);
                // Resumes on the main thread because the indicator and the dialogs that follow
                // touch the UI.
                await UIDispatcher.OnMainThread();
            }
            // The message is shown whether or not the purchase succeeded, but only a success
            // finishes the activity.
            result.ToLogicResult().DisplayMessageIfNeeded(this, false);

            if (result.IsSucceeded)
            {
                Close(id);
            }
        }

        private void CloseIndicator()
        {
            // Hops to the main thread so callers on any thread, such as the WebView client
            // callbacks, can dismiss the indicator.
            Task.Run(async () =>
            {
                await UIDispatcher.OnMainThread();
                _initialLoading?.Dispose();
                _initialLoading = null;
            }).Forget();
        }

        private void Close(PlanCommodityId id)
        {
            var result = new PlanGuidanceResult()
            {
                PlanCommodityId = id,
                Result = Result.Ok,
                IsCanceled = false
            };

            FinishWithResult(result);
        }

        /// <summary>
        /// Intercepts navigations in the page: the two custom schemes are handled in-app and return
        /// true so the WebView does not load them.
        /// </summary>
        private class PlanGuidanceClient : WebViewClientCompat
        {
            private readonly PlanGuidanceActivity _activity;

            public PlanGuidanceClient(PlanGuidanceActivity activity)
            {
                _activity = activity;
            }

            /// <summary>
            /// Older string-based overload, handling the same two schemes as the request-based
            /// overload below.
            /// </summary>
            [Obsolete]
            public override bool ShouldOverrideUrlLoading(WebView? view, string? url)
            {
                if (url == null) { return base.ShouldOverrideUrlLoading(view, url); }

                var uri = new Uri(url);
                switch (uri.Scheme)
                {
                    case "garvivik-inner":
                        var action = WebContentsAction.FromUri(uri);
                        _activity._handler.InvokeAsync(action).Forget();
                        return true;
                    case "garvivik-purchase-plan":
                        _activity.PurchasePlan(uri.Host);
                        return true;
                }

                return base.ShouldOverrideUrlLoading(view, url);
            }

            public override bool ShouldOverrideUrlLoading(WebView? view, IWebResourceRequest? request)
            {
                switch (request?.Url?.Scheme)
                {
                    case "garvivik-inner":
                        var action = WebContentsAction.FromUri(new Uri(request.Url.ToString() ?? string.Empty));
                        _activity._handler.InvokeAsync(action).Forget();
                        return true;
                    case "garvivik-purchase-plan":
                        _activity.PurchasePlan(request.Url.Host);
                        return true;
                }

                // For any other URL, Android versions below N (API 24) return true, so the WebView
                // does not load it; from N on, the base class decides.
                return (int)Build.VERSION.SdkInt < (int)BuildVersionCodes.N ||
                       base.ShouldOverrideUrlLoading(view, request);
            }

            public override void OnPageFinished(WebView? view, string? url)
            {
                base.OnPageFinished(view, url);

                // The payload is embedded in a single-quoted string literal passed to the page's
                // updateViews function.
                view?.EvaluateJavascript("updateViews('" + _activity.ViewModel.GetPayload() + "')", null);

                _activity.CloseIndicator();
            }
        }

        /// <summary>
        /// Action sheet that carries the target commodity id; its own Result subclass lets the
        /// constructor register a handler for this dialog alone.
        /// </summary>
        public class PremiumPlanChangeDialog : DescriptableActionSheetDialog<PlanCommodityId>
        {
            public static PremiumPlanChangeDialog Create(string title, string message, ActionSheetItem[] items, PlanCommodityId id)
                => Create<PremiumPlanChangeDialog, Result>(id, title, message, true, items);

            public new class Result : AnonymousResult
            {
            }
        }

        /// <summary>
        /// OK/cancel confirmation whose positive button uses the payment_agree text and which
        /// carries the target commodity id back in its result.
        /// </summary>
        public class PlanChangeDialog : OkCancelDialog<PlanCommodityId>
        {
            public static PlanChangeDialog Create(Context context, string title, string message, PlanCommodityId id)
                => Create<PlanChangeDialog, Result>(id, title, message, context.GetString(Resource.String.payment_agree), null);

            public new class Result : AnonymousResult
            {
            }
        }

        /// <summary>
        /// Single-button dialog whose only button also uses the payment_agree text.
        /// </summary>
        public class ErrorDialog : OkOnlyDialog
        {
            public static new ErrorDialog Create(Context context, string title, string message)
                => Create<ErrorDialog>(title, message, context.GetString(Resource.String.payment_agree), true);
        }
    }
}
