using System;
using System.Reactive.Disposables;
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

using Google.Android.Material.AppBar;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Button;

using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class ScheduleTemplateEditActivity : ViewModelActivityBase<ScheduleTemplateEditActivity.Args, ScheduleTemplateEditViewModel>
    {
        #region PropertyView

        private abstract partial class PropertyView : IDisposable
        {
            #region Reminder

            /// <summary>
            /// Property view for the reminder setting of a schedule template.
            /// </summary>
            public partial class Reminder : PropertyView
            {
            }

            #endregion Reminder
        }

        #endregion PropertyView
    }
}
