/*
 * Holds the view holders that AccountDetailActivity's list uses. NavigationWithAttentionViewHolder
 * binds a NavigationWithAttention item into a TwoLineListItem. Its UpdateDescription writes a
 * given string into the view's Description.
 */
using System.ComponentModel;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content.PM;
using Android.Views;

using AndroidX.Activity;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;

using JetBrains.Annotations;

using Google.Android.Material.AppBar;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views
{
    public partial class AccountDetailActivity : ListViewActivityBase<AccountDetailActivity.Args, AccountDetailViewModel>
    {
        #region ViewHolder

        /// <summary>
        /// Two-line navigation row whose item type carries an attention state.
        /// </summary>
        private class NavigationWithAttentionViewHolder : ListViewItemViewHolder<TwoLineListItem, NavigationWithAttention>
        {
            /// <summary>
            /// The second line always shows the newest description it is given.
            /// </summary>
            private void UpdateDescription(string description)
            {
                // The assignment goes straight to ItemView, with no check against the text already
                // shown, so every call sets it again.
                ItemView.Description = description;
            }
        }

        #endregion ViewHolder
    }
}
