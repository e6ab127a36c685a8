using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

using AndroidX.Activity;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;

using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;

using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Miscellaneous;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_common_reminder_creation",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class AlldayReminderCreationActivity : ViewModelActivityBase<AlldayReminderCreationActivity.Args, AlldayReminderCreationViewModel>
    {
        #region Adapter

        /// <summary>
        /// Adapter for the all-day reminder creation list.
        /// </summary>
        private class Adapter : ViewModelRecyclerViewAdapter<AlldayReminderCreationViewModel>
        {
            /// <summary>
            /// The item id is the row position, so ids change whenever items are inserted or
            /// removed above a row.
            /// </summary>
            public override long GetItemId(int position) => position;
        }

        #endregion Adapter
    }
}
