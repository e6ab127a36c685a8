/*
 * The recycler view adapter for completed tasks adds no members and takes all its behaviour from
 * ViewModelRecyclerViewAdapter over CompletedTasksViewModel.
 */
using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Graphics;

using AndroidX.Core.Content;
using AndroidX.Preference;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Components;

using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views
{
    public class CompletedTasksAdapter : ViewModelRecyclerViewAdapter<CompletedTasksViewModel>
    {
    }
}
