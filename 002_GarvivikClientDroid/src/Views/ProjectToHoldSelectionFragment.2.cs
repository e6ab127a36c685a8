using Android.Views;

using AndroidX.RecyclerView.Widget;

using Garvivik.Client.Droid.Sound;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Miscellaneous;
using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Client.Droid.Views
{
    public partial class ProjectToHoldSelectionFragment : ViewModelFragmentBase<ProjectToHoldSelectionFragment.Args, ProjectToHoldSelectionViewModel>
    {
        #region Adapter

        /// <summary>
        /// Adapter listing the projects that can be chosen in this fragment.
        /// </summary>
        private partial class Adapter : ViewModelRecyclerViewAdapter<ProjectToHoldSelectionViewModel>
        {
            /// <summary>
            /// Reloads as soon as it is prepared, so the list refills whenever the fragment shows
            /// it.
            /// </summary>
            protected override bool ReloadOnPrepared => true;
        }

        #endregion Adapter
    }
}
