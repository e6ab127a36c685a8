/*
 * A private search result adapter nested in the stamp shop search activity is bound to
 * StampShopSearchViewModel and holds a nested row holder for stamp results.
 */
using System.Reactive.Disposables;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;

using JetBrains.Annotations;

using Google.Android.Material.AppBar;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    public partial class StampShopSearchActivity : ViewModelActivityBase<StampShopSearchActivity.Args, StampShopSearchViewModel>
    {
        #region SearchAdapter

        /// <summary>
        /// Besides adapting the view model, this class implements
        /// StampShopItemDecoration.IItemDecorationAdapter, so the decoration can be given this
        /// adapter as its data source.
        /// </summary>
        private class SearchAdapter : ViewModelRecyclerViewAdapter<StampShopSearchViewModel>, StampShopItemDecoration.IItemDecorationAdapter
        {
            #region StampSearchItemViewHolder

            /// <summary>
            /// UsedImplicitly tells JetBrains code inspection that this type counts as used even
            /// though no direct reference to it appears.
            /// </summary>
            [UsedImplicitly]
            private class StampSearchItemViewHolder : RecyclerViewViewHolder
            {
            }

            #endregion StampSearchItemViewHolder
        }

        #endregion SearchAdapter
    }
}
