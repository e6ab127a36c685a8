using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Content;
using Android.Views;
using Android.Widget;

using AndroidX.Activity;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    public partial class ProjectListFragment : MainTabContentFragment<ProjectListFragment.Args, ProjectListViewModel>
    {
        #region Adapter

        /// <summary>
        /// Adapter for the project list tab.
        /// </summary>
        private partial class Adapter : ViewModelRecyclerViewAdapter<ProjectListViewModel>
        {
            /// <summary>
            /// Does not reload when prepared.
            /// </summary>
            protected override bool ReloadOnPrepared => false;
        }

        #endregion Adapter
    }
}
