using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.Activity;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;

using Firebase.Analytics;

using Google.Android.Material.AppBar;

using Garvivik.Client.Droid.Sound;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Renderer.ActivityDecoratings;

using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_miscellaneous_about_us",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class AboutUsActivity : ListViewActivityBase<AboutUsActivity.Args, AboutUsViewModel>
    {
        #region ListViewItemViewHolder

        private static partial class ListViewItemViewHolder
        {
            #region AboutUs

            /// <summary>
            /// Row holder that binds one about-us list item to its custom list item view.
            /// </summary>
            public class AboutUs : ListViewActivityBase<AboutUsActivity.Args, AboutUsViewModel>.ListViewItemViewHolder<AboutUsListItem, ListViewItem.AboutUs>
            {
            }

            #endregion AboutUs
        }

        #endregion ListViewItemViewHolder
    }
}
