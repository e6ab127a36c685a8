using System.Reactive.Disposables;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Activity;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;

using JetBrains.Annotations;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.NetworkApi.Model;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_miscellaneous_free_theme_campaign",
        ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public partial class FreeThemeCampaignActivity : OverlayActivityBase<FreeThemeCampaignActivity.Args, FreeThemeCampaignViewModel>
    {
        #region ThemeAdapter

        /// <summary>
        /// Adapter for the themes offered in a free-theme campaign.
        /// </summary>
        private partial class ThemeAdapter : CleanableRecyclerViewAdapter
        {
            #region ThemeItemRowHolder

            /// <summary>
            /// Holds one row of theme items.
            /// </summary>
            private partial class ThemeItemRowHolder : RecyclerViewViewHolder
            {
            }

            #endregion ThemeItemRowHolder
        }

        #endregion ThemeAdapter
    }
}
