using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content.PM;
using Android.Views;

using AndroidX.Activity;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;

using Firebase.Analytics;

using Google.Android.Material.AppBar;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_miscellaneous_settings",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class MiscellaneousSettingsActivity : ListViewActivityBase<MiscellaneousSettingsActivity.Args, MiscellaneousSettingsViewModel>
    {
        #region ListViewItemViewHolder

        /// <summary>
        /// Row holder that binds a calendar band setting to a plain View instead of a two-line
        /// item.
        /// </summary>
        private partial class CalendarBandListViewItemViewHolder : ListViewItemViewHolder<View, CalendarBandListViewItem>
        {
        }

        #endregion ListViewItemViewHolder
    }
}
