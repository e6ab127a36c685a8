/*
 * A private search result adapter nested in the theme shop search activity is bound to
 * ThemeShopSearchViewModel and holds a nested row holder for theme results.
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
    public partial class ThemeShopSearchActivity : ViewModelActivityBase<ThemeShopSearchActivity.Args, ThemeShopSearchViewModel>
    {
        #region SearchAdapter

        /// <summary>
        /// Unlike the stamp shop search adapter, this one implements no item decoration interface
        /// and only derives from ViewModelRecyclerViewAdapter.
        /// </summary>
        private class SearchAdapter : ViewModelRecyclerViewAdapter<ThemeShopSearchViewModel>
        {
            #region ThemeItemRowHolder

            /// <summary>
            /// A row holder for theme results that builds on RecyclerViewViewHolder and declares no
            /// members of its own.
            /// </summary>
            private class ThemeItemRowHolder : RecyclerViewViewHolder
            {
            }

            #endregion ThemeItemRowHolder
        }

        #endregion SearchAdapter
    }
}
