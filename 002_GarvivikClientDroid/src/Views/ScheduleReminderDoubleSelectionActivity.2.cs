using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Content.PM;

using AndroidX.Activity;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;

using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

using Android.App;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_common_reminder",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class ScheduleReminderDoubleSelectionActivity : ViewModelActivityBase<ScheduleReminderDoubleSelectionActivity.Args, EmptyViewModel>
    {
        #region Adapter

        /// <summary>
        /// Pager adapter for the two schedule reminder tabs.
        /// </summary>
        private partial class Adapter : FragmentStateAdapter
        {
            /// <summary>
            /// Exactly two tabs.
            /// </summary>
            public override int ItemCount => 2;
        }

        #endregion Adapter
    }
}
