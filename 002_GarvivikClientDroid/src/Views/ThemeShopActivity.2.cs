using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

using AndroidX.Activity;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;

using Firebase.Analytics;

using JetBrains.Annotations;

using Google.Android.Material.AppBar;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_miscellaneous_theme_shop",
        ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public partial class ThemeShopActivity : ViewModelActivityBase<ThemeShopActivity.Args, ThemeShopViewModel>
    {
        #region ThemeListAdapter

        /// <summary>
        /// Theme shop list that mixes ad rows and theme rows.
        /// </summary>
        private class ThemeListAdapter : CleanableRecyclerViewAdapter
        {
            #region AdvertisementItemHolder

            /// <summary>
            /// Holds an ad shown between theme rows.
            /// </summary>
            private class AdvertisementItemHolder : RecyclerViewViewHolder
            {
            }

            #endregion AdvertisementItemHolder

            #region ThemeItemRowHolder

            /// <summary>
            /// Holds one row of themes.
            /// </summary>
            private class ThemeItemRowHolder : RecyclerViewViewHolder
            {
            }

            #endregion ThemeItemRowHolder
        }

        #endregion ThemeListAdapter
    }
}
