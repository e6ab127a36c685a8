using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Views;
using Android.Widget;

using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;

using Google.Android.Material.Button;

using Garvivik.Client.Droid.Sound;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views
{
    public partial class ScheduleReminderSelectionFragment : ViewModelFragmentBase<ScheduleReminderSelectionFragment.Args, ScheduleReminderSelectionViewModel>
    {
        #region Adapter

        /// <summary>
        /// Adapter for the list of schedule reminder choices.
        /// </summary>
        private partial class Adapter : ViewModelRecyclerViewAdapter<ScheduleReminderSelectionViewModel>
        {
            /// <summary>
            /// Does not reload when prepared.
            /// </summary>
            protected override bool ReloadOnPrepared => false;
        }

        #endregion Adapter
    }
}
