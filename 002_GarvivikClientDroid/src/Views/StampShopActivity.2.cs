using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;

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
        Label = "@string/view_miscellaneous_stamp_shop",
        ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public partial class StampShopActivity : ViewModelActivityBase<StampShopActivity.Args, StampShopViewModel>
    {
        #region StampListAdapter

        /// <summary>
        /// Stamp list adapter that also tells the shop item decoration how to treat each item.
        /// </summary>
        private class StampListAdapter : CleanableRecyclerViewAdapter, StampShopItemDecoration.IItemDecorationAdapter
        {
            #region AdvertisementItemHolder

            /// <summary>
            /// Holds an ad shown between stamp items.
            /// </summary>
            private class AdvertisementItemHolder : RecyclerViewViewHolder
            {
            }

            #endregion AdvertisementItemHolder

            #region StampItemHolder

            /// <summary>
            /// Holds one stamp for sale.
            /// </summary>
            private class StampItemHolder : RecyclerViewViewHolder
            {
            }

            #endregion StampItemHolder
        }

        #endregion StampListAdapter
    }
}
