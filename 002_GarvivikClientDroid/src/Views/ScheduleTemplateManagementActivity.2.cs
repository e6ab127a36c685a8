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
        Label = "@string/view_miscellaneous_schedule_template_management",
        ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public partial class ScheduleTemplateManagementActivity : ViewModelActivityBase<ScheduleTemplateManagementActivity.Args, ScheduleTemplateManagementViewModel>
    {
        #region Adapter

        /// <summary>
        /// Template list adapter that supports simple reordering and swipe-to-delete.
        /// </summary>
        private partial class Adapter : ViewModelRecyclerViewAdapter<ScheduleTemplateManagementViewModel>, ISimpleReorderableAdapter
        {
            #region SwipeDeletion

            /// <summary>
            /// Deletes a template list item when its row is swiped away.
            /// </summary>
            private class SwipeDeletion : RecyclerViewSwipeDeletion<ScheduleTemplateManagementViewModel.ListItem>
            {
            }

            #endregion SwipeDeletion
        }

        #endregion Adapter
    }
}
