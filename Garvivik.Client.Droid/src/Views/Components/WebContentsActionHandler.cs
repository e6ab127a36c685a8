/*
 * Carries out actions coming from web content: opening shop, plan and web pages or the store
 * review page, or finishing the hosting activity with a result its parent can read. The nested
 * ViewResult types are those results and can be serialised with MessagePack; the SmartPass actions
 * end in one of them. InvokeAsync returns true for each handled action and false for anything
 * else, so callers can fall back to their own handling.
 */
using System;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using AndroidX.Preference;
using Garvivik.Client.Droid.Interop.Platform;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using MessagePack;
using AndroidX.Browser.CustomTabs;
using Android.Net;
using Android.Content;
using Android.Text.Style;
using Android.Text;
using Android.App;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Components
{
    /// <summary>
    /// WebContentsActionHandlerの責務
    /// Webコンテンツとのやりとりに登場しうるすべてのActionを処理できること
    /// </summary>
    public class WebContentsActionHandler
    {
        /// <summary>
        /// 処理結果を親に伝えるためのActivityResult用のモデルは定義して
        /// WebContentsActionHandlerにぶら下げて各Activity側で参照しやすくしておく
        /// </summary>
        [MessagePackObject(false)]
        public class Dissmiss : ViewResult { }
        [MessagePackObject(false)]
        public class EnableSmartPassResult : ViewResult { }
        [MessagePackObject(false)]
        public class SmartPassNotMemberResult : ViewResult { }
        [MessagePackObject(false)]
        public class SmartPassAuthErrorResult : ViewResult { }

        /// <summary>
        /// Intent target for the Play Store app; the listing URL is completed with this app's
        /// package name.
        /// </summary>
        private const string _playStorePackage = "com.android.vending";
        private const string _playStoreUrl = "https://play.google.com/store/apps/details?id=";

        private readonly GarvivikActivityBase _activity;

        /// <summary>
        /// Every navigation and result goes through this activity, which also receives the Custom
        /// Tabs result registration.
        /// </summary>
        public WebContentsActionHandler(GarvivikActivityBase activity)
        {
            _activity = activity;

            // アクションハンドラのコンストラクタに、CustomTabsのコールバックを起動するよう記述しておく
            UrlHelper.RegisterCustomTabsResultAction(activity);
        }

        /// <summary>
        /// このメソッドにWebコンテンツからのActionを渡す。
        /// それをもとに各命令を実行する。
        /// 処理したActionならtrue、対応しないActionならfalseを返す。
        /// </summary>
        public async Task<bool> InvokeAsync(WebContentsAction action)
        {
            switch (action)
            {
                case WebContentsAction.StampShopDetail stampShopAction:
                    _activity.StartActivity(new StampShopDetailActivity.Args(stampShopAction.CommodityId, true).ToIntent(_activity));
                    return true;

                case WebContentsAction.ThemeShopDetail themeShopAction:
                    _activity.StartActivity(new ThemeShopDetailActivity.Args(themeShopAction.CommodityId, true).ToIntent(_activity));
                    return true;

                case WebContentsAction.PlanGuidance _:
                    _activity.StartActivity(new PlanGuidanceActivity.Args().ToIntent(_activity));
                    return true;

                case WebContentsAction.WriteReview _:
                    var intent = new Intent(Intent.ActionView);                 // 指定したURLに遷移する、という様なアクションです。アクションを渡して、後はintentの設定だけです。
                    intent.SetPackage(_playStorePackage);
                    intent.SetData(global::Android.Net.Uri.Parse(_playStoreUrl + _activity.PackageName));

                    // Falls back when the Play Store app is absent: clearing the package lets any
                    // app that handles the URL, such as a browser, open it. A failure on that
                    // second start is not caught here.
                    try
                    {
                        _activity.StartActivity(intent);
                    }
                    catch (ActivityNotFoundException)
                    {
                        intent.SetPackage(null);
                        _activity.StartActivity(intent);
                    }
                    return true;

                case WebContentsAction.InAppWebContentsAction inAppWebAction:
                    OpenUrlUsingWebView(inAppWebAction.Url);
                    return true;

                case WebContentsAction.WebPageWebContentsAction webpageAction:
                    await OpenUrlUsingCustomTabsAsync(webpageAction.Url);
                    return true;

                case WebContentsAction.DismissViewController _:
                    _activity.FinishWithResult(new Dissmiss());
                    return true;

                // スマートパスに属するアクション------------------------------------------------
                case WebContentsAction.EnableSmartPass _:
                    LogicResult result;
                    // The progress dialog stays up during the call and closes when the using block
                    // is left, whatever the result.
                    using (await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(_activity))
                    {
                        // Runs on the thread pool, so the UI thread stays free while
                        // authenticating.
                        result = await Task.Run(() => new SmartPassAuthenticator().EnableSmartPassAsync());
                    }

                    // The await may resume off the UI thread, so control returns to it before the
                    // activity is touched.
                    await UIDispatcher.OnMainThread();

                    // An activity destroyed during authentication is not finished; the action
                    // still counts as handled.
                    if (_activity.IsDestroyed)
                    {
                        return true;
                    }

                    // Any failure reports the same auth-error result as the SmartPassAuthError
                    // action.
                    if (result.IsSucceeded)
                    {
                        _activity.FinishWithResult(new EnableSmartPassResult());
                    }
                    else
                    {
                        _activity.FinishWithResult(new SmartPassAuthErrorResult());
                    }

                    return true;

                case WebContentsAction.SmartPassNotMember _:
                    _activity.FinishWithResult(new SmartPassNotMemberResult());
                    return true;

                case WebContentsAction.SmartPassAuthError _:
                    _activity.FinishWithResult(new SmartPassAuthErrorResult());
                    return true;

                default:
                    return false;
            }
        }

        private void OpenUrlUsingWebView(string urlToOpen)
        {
            // The page opens in the app's own web view activity, titled with the current
            // activity's title, or with an empty title when there is none.
            _activity.StartActivity(new WebContentsActivity.Args(new WebContentsViewModel.ShopBannerContents(_activity.Title ?? "", urlToOpen)).ToIntent(_activity));
        }

        /// <summary>
        /// InvokeAsync awaits this task, so the action is reported as handled only after the
        /// helper's task completes.
        /// </summary>
        private Task OpenUrlUsingCustomTabsAsync(string urlToOpen)
        {
            return UrlHelper.OpenUrlUsingCustomTabsAsync(urlToOpen, _activity);
        }
    }
}
