/*
 * Opens URLs in a Custom Tab, with a gate for the app-pass state. While IsAppPass is true, a URL
 * without an allowed prefix shows a ConfirmationDialog instead of opening. That dialog's OK result
 * is handled by RegisterCustomTabsResultAction, which must be registered on the result handler for
 * confirmed URLs to open. OpenUrlCoreAsync does the launch and turns failures into a critical
 * in-app notification.
 */
using Android.App;
using Android.Content;
using Android.Net;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Browser.CustomTabs;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views.Helpers
{
    /// <summary>
    /// URL操作関係のヘルパクラス
    /// </summary>
    public static class UrlHelper
    {
        /// <summary>
        /// 指定したURLをブラウザで表示する
        /// <para>
        /// Activityに依存させたくないけど、ビューに実装することを簡単にしたいため、インフラストラクチャに依存させる
        /// </para>
        /// </summary>
        /// <param name="urlToOpen">表示するURL</param>
        /// <param name="viewCaller">ダイアログを表示するビュー</param>
        public static async Task OpenUrlUsingCustomTabsAsync(string urlToOpen, IViewCaller viewCaller)
        {
            // A null URL throws, while a missing context later only makes the call a no-op.
            if (urlToOpen is null) {
                throw new ArgumentNullException(nameof(urlToOpen));
            }

            // The URL is lower-cased before the prefix test, so the allowed prefixes match in any
            // letter case. The dialog appears only when no prefix matches.
            if (PlatformGarvivikApplication.Current.IsAppPass() && _appPassAllowedUris.All(x => urlToOpen.ToLower().StartsWith(x) == false)) {
                // The method returns after the dialog; a confirmed URL is opened from the
                // registered result handler.
                await viewCaller.ShowDialogAsync(ConfirmationDialog.Create(urlToOpen));
                return;
            }

            if (viewCaller.Context is null) {
                return;
            }
            await OpenUrlCoreAsync(urlToOpen, viewCaller.Context);
        }

        /// <summary>
        /// <see cref="OpenUrlUsingCustomTabsAsync"/> により開始されたActivityからの結果を受け取るハンドラを登録する
        /// </summary>
        /// <param name="resultHandler">ダイアログが結果を通知する <see cref="IViewResultHandler"/></param>
        public static void RegisterCustomTabsResultAction(IViewResultHandler resultHandler)
        {
            // A canceled dialog or a detached handler completes without opening. Otherwise the URL
            // stored as the dialog parameter is opened.
            resultHandler.RegisterOnViewResult<ConfirmationDialog.Result>(x => x.IsCanceled || resultHandler.Context is null ? Task.CompletedTask : OpenUrlCoreAsync(x.Parameter, resultHandler.Context));
        }

        /// <summary>
        /// 指定したURLをブラウザで表示する
        /// </summary>
        /// <param name="urlToOpen">表示するページのURI</param>
        /// <param name="context"></param>
        private static async Task OpenUrlCoreAsync(string urlToOpen, Context context)
        {
            try {
                var customTabsIntentBuilder = new CustomTabsIntent.Builder();
                // The tab's toolbar shows the page title.
                customTabsIntentBuilder.SetShowTitle(true);
                var customTabsIntent = customTabsIntentBuilder.Build();
                customTabsIntent.LaunchUrl(context, Android.Net.Uri.Parse(urlToOpen));

                // CustomTabsServiceへのバインドの確認コールは常に非同期で行われるので、CustomTabsIntentの起動が成功したのを
                // 確認するより先に結果を返してしまう
                await Task.Delay(300);
            } catch {
                // Any exception from building or launching the tab is reported as a critical
                // notification and is not rethrown.
                GarvivikApplication.Current.GarvivikNotification.PushCritical(context.GetString(Resource.String.cl_url_open_error_message));
            }
        }

        /// <summary>
        /// アプリパスロック状態の場合、開いてもよいURL
        /// </summary>
        private static readonly ImmutableHashSet<string> _appPassAllowedUris = ImmutableHashSet.ToImmutableHashSet(new[] { "mma://" });

        /// <summary>
        /// 外部にURLを開く際の警告ダイアログ
        /// </summary>
        public class ConfirmationDialog : OkCancelDialog<string>
        {
            public static ConfirmationDialog Create(string urlToOpen)
            {
                // The URL travels as the dialog's parameter, and the result handler reads it back
                // from there. The title, confirm and cancel labels come from the app's string
                // resources.
                return Create<ConfirmationDialog, Result>(urlToOpen,
                                             Application.Context.GetString(Resource.String.cl_url_open_confirmation_title_message),
                                             Application.Context.GetString(Resource.String.cl_url_open_confirmation_action),
                                             Application.Context.GetString(Resource.String.cl_common_cancel));
            }

            /// <summary>
            /// ダイアログの結果を受け取るオブジェクト
            /// </summary>
            public new class Result : OkCancelDialog<string>.AnonymousResult
            {
            }
        }
    }
}
