/*
 * A private view holder nested in the calendar item creation defaults list activity binds a
 * CalendarItemCreationDefaultsViewNavigationItem to a TwoLineListItem row, and UpdateDescription
 * writes a description string onto that row.
 */
using System.ComponentModel;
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

using Google.Android.Material.AppBar;

using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;

using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views
{
    public partial class CalendarItemCreationDefaultsActivity : ListViewActivityBase<CalendarItemCreationDefaultsActivity.Args, CalendarItemCreationDefaultsViewModel>
    {
        #region CalendarItemCreationDefaultsViewHolder

        private partial class CalendarItemCreationDefaultsViewHolder : ListViewItemViewHolder<TwoLineListItem, CalendarItemCreationDefaultsViewNavigationItem>
        {
            /// <summary>
            /// Writes straight to the row view held by this holder, so each call overwrites the
            /// earlier description rather than appending to it.
            /// </summary>
            private void UpdateDescription(string description)
            {
                // The base class gives ItemView the TwoLineListItem type, so Description can be
                // assigned here without a cast.
                ItemView.Description = description;
            }
        }

        #endregion CalendarItemCreationDefaultsViewHolder
    }
}
