/*
 * A private view holder nested in the about screen's list activity binds an
 * OpenAboutUsListViewItem to a TwoLineListItem row, and UpdateDescription writes a description
 * string onto that row.
 */
using System.ComponentModel;
using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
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
    public partial class AboutActivity : ListViewActivityBase<AboutActivity.Args, AboutViewModel>
    {
        #region ViewHolers

        private partial class OpenAboutUsViewHolder : ListViewItemViewHolder<TwoLineListItem, OpenAboutUsListViewItem>
        {
            /// <summary>
            /// Writes straight to the row view held by this holder, so each call replaces the text
            /// that the row showed before.
            /// </summary>
            private void UpdateDescription(string description)
            {
                // ItemView is typed as TwoLineListItem through the holder's base class, so
                // Description is set without a cast.
                ItemView.Description = description;
            }
        }

        #endregion ViewHolers
    }
}
