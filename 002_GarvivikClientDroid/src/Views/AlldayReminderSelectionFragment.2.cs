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
using Garvivik.Client.Droid.Views.Miscellaneous;

namespace Garvivik.Client.Droid.Views
{
    public partial class AlldayReminderSelectionFragment : ViewModelFragmentBase<AlldayReminderSelectionFragment.Args, AlldayReminderSelectionViewModel>
    {
        #region Adapter

        /// <summary>
        /// Adapter for the list of all-day reminder choices.
        /// </summary>
        private class Adapter : ViewModelRecyclerViewAdapter<AlldayReminderSelectionViewModel>
        {
            /// <summary>
            /// Does not reload when prepared.
            /// </summary>
            protected override bool ReloadOnPrepared => false;
        }

        #endregion Adapter
    }
}
