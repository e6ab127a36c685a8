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

using JetBrains.Annotations;

using Google.Android.Material.AppBar;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Renderer.ActivityDecoratings;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_miscellaneous_stamp_management",
        ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public partial class StampManagementActivity : ViewModelActivityBase<StampManagementActivity.Args, StampManagementViewModel>
    {
        #region Adapter

        /// <summary>
        /// Adapter that lets several stamp items be reordered together.
        /// </summary>
        private partial class Adapter : ViewModelRecyclerViewAdapter<StampManagementViewModel>, IMultiItemReorderableAdapter<StampManagementViewModel.StampItem>
        {
            /// <summary>
            /// Does not reload when prepared.
            /// </summary>
            protected override bool ReloadOnPrepared => false;
        }

        #endregion Adapter
    }
}
