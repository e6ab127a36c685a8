/*
 * Checks once, when created, whether any activity can handle a geo: view intent, and opens an
 * address in a map app through a geo query intent. When IsAppPass holds, the address is first put
 * into a confirmation dialog, and the map is opened only when that dialog's result reaches the
 * handler installed by RegisterCustomTabsResultAction. That handler must therefore be registered
 * on the result handler before the dialog path can launch anything. Launch failures are logged,
 * not thrown.
 */
using Android.App;
using Android.Content;
using Android.Net;
using System;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Geography
{
    /// <summary>
    /// 地図アプリ
    /// </summary>
    public class MapApplication
    {
        #region Class 

        /// <summary>
        /// Carries the address as its string parameter, so it comes back in Result.Parameter; the
        /// texts come from string resources.
        /// </summary>
        public class ConfirmationDialog : OkCancelDialog<string>
        {
            public static ConfirmationDialog Create(string address)
            {
                return Create<ConfirmationDialog, Result>(
                    address,
                    Application.Context.GetString(Resource.String.dialog_share_location_vp_title_navi),
                    Application.Context.GetString(Resource.String.dialog_share_location_vp_message),
                    Application.Context.GetString(Resource.String.dialog_share_location_vp_button));
            }

            public class Result : AnonymousResult 
            {
            }
        }
        #endregion

        #region Fields
        private const string _generalGeoScheme = "geo:";
        #endregion

        #region Property
        private readonly bool _hasMapApplication;

        /// <summary>
        /// 地図アプリが存在するか
        /// </summary>
        public bool HasMapApplication => _hasMapApplication;

        #endregion

        #region Constructor
        /// <summary>
        /// 地図アプリインスタンスを生成する
        /// </summary>
        /// <returns>生成された地図アプリインスタンス</returns>
        public static MapApplication Create()
        {
            // A probe URI: only whether some activity resolves it matters, not the coordinates.
            var dummyGeoUri = $"{_generalGeoScheme}0,0";
            var dummyIntent = new Intent(Intent.ActionView, Uri.Parse(dummyGeoUri));

            // 地図アプリが存在するか
            var availableApps =
                Application.Context.PackageManager
                    ?.QueryIntentActivities(dummyIntent, Android.Content.PM.PackageInfoFlags.MatchAll);
            
            // PackageManagerが取得できない場合は地図Appが無いものとみなす
            var hasMapApp = availableApps?.Any() ?? false;

            // The result is fixed at creation; apps installed or removed later are not seen by
            // this instance.
            return new MapApplication(hasMapApp);
        }

        private MapApplication(bool hasMapApplication)
        {
            _hasMapApplication = hasMapApplication;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Handles ConfirmationDialog results; a cancel does nothing, and otherwise the address
        /// stored in the dialog is opened.
        /// </summary>
        public void RegisterCustomTabsResultAction(IViewResultHandler resultHandler)
        {
            resultHandler.RegisterOnViewResult(
                (ConfirmationDialog.Result x) =>
                {
                    if (x.IsCanceled)
                    {
                        return;
                    }

                    // The result handler also acts as the IViewCaller that starts the map
                    // activity.
                    OpenByAddressCore(x.Parameter, resultHandler);
                }
            );
        }

        /// <summary>
        /// 地図アプリで住所を開く
        /// </summary>
        /// <param name="viewCaller">地図アプリを起動する<see cref="IViewCaller"/></param>
        /// <param name="address">地図アプリで開きたい住所</param>
        public async Task OpenByAddressAsync(string address, IViewCaller viewCaller)
        {
            // In IsAppPass mode the user confirms first and the launch happens later in the
            // registered handler; otherwise the map opens at once.
            if (PlatformGarvivikApplication.Current.IsAppPass())
            {
                await viewCaller.ShowDialogAsync(ConfirmationDialog.Create(address));
            }
            else
            {
                OpenByAddressCore(address, viewCaller);
            }
        }

        private void OpenByAddressCore(string address, IViewCaller viewCaller)
        {
            // 地図アプリを起動する
            try
            {
                // The address is percent-encoded into the query, e.g. "1-2 Main St" gives
                // "geo:0,0?q=1-2%20Main%20St".
                string geoInfo = $"{_generalGeoScheme}0,0?q={System.Uri.EscapeDataString(address)}";
                var geoIntent = new Intent(Intent.ActionView, Uri.Parse(geoInfo));

                viewCaller.StartActivity(geoIntent);
            }
            catch (Exception e)
            {
                // Any exception, such as having no activity for the intent, is only logged, so the
                // caller gets no failure signal.
                Logger.Warn($"地図を開くのに失敗しました。{e}");
            }
        }
        #endregion
    }
}
