/*
 * Base class for handling actions that come from web contents. Subclasses decide how stamp shop,
 * built-in stamp shop, theme shop and plan guidance actions are handled, how the progress
 * indicator is shown, and how a URL opens in a web view.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using static Garvivik.Client.Logics.WebContentsAction;
using Garvivik.Shared;
using Guid = System.Guid;

namespace Garvivik.Client.Droid.Views.Components
{
    internal abstract partial class WebContentsActionHandlerBase : IWebContentsActionHandler
    {
        /// <summary>
        /// Package name of the Google Play Store app.
        /// </summary>
        private const string _playStorePackage = "com.android.vending";
        /// <summary>
        /// Prefix of a store details page; the app id is appended after id=.
        /// </summary>
        private const string _playStoreUrl = "https://play.google.com/store/apps/details?id=";

        private readonly IWebContentsActionResultReceiver _receiver;

        protected abstract bool OnStampShopDetail(StampShopDetail stampShopDetail);
        
        protected abstract bool OnBuiltinStampShopDetail(BuiltinStampShopDetail stampShopDetail);

        protected abstract bool OnThemeShopDetail(ThemeShopDetail themeShopDetail);

        protected abstract bool OnPlanGuidance();

        protected abstract Task<IDisposable> ShowProgressIndicatorAsync(ProgressIndicatorDialog indicator);

        protected abstract void OpenUrlUsingWebView(string webContentsUrl);
    }
}
