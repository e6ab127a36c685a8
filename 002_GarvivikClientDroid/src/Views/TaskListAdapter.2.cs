using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Views;

using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using Garvivik.Client.Droid.Animations;
using Garvivik.Client.Droid.Sound;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Task list adapter that supports reordering several tasks together and swipe-to-delete.
    /// </summary>
    public partial class TaskListAdapter : ViewModelRecyclerViewAdapter<ITaskListAdapterViewModel>, IMultiItemReorderableAdapter<TaskListViewItem.Task>
    {
        /// <summary>
        /// Does not reload when prepared.
        /// </summary>
        protected override bool ReloadOnPrepared => false;

        #region SwipeDeletion

        /// <summary>
        /// Deletes a task when its row is swiped away.
        /// </summary>
        private class SwipeDeletion : RecyclerViewSwipeDeletion<TaskListViewItem.Task>
        {
        }

        #endregion SwipeDeletion
    }
}
