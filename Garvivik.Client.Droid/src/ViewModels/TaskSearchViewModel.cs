/*
 * Runs task search by handing list contents, the search itself and item edits to a search view
 * source built by TaskListViewModel, and saves only the query string through MessagePack.
 * InitializeAsync prepares the screen with an empty query. The PrepareCoreAsync override then
 * starts a search with the cache invalidated. Later query edits search again but keep the cache.
 * The adapter's reordering members all throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Views;
using AndroidX.Annotations;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class TaskSearchViewModel :
        MessagePackViewModelBase<TaskSearchViewModel.SerializableData>,
        IStringResourceResolver,
        ITaskListAdapterViewModel
    {
        /// <summary>
        /// State saved across view recreation; QueryString must keep key 0 for saved data to read
        /// back.
        /// </summary>
        [UsedImplicitly, MessagePackObject(false)]
        public class SerializableData
        {
            [Key(0)]
            public string QueryString { get; set; } = null!;
        }

        public interface ISearchViewSource : TaskListViewModel.IViewSource
        {
            string QueryString { get; }

            IObservable<Unit> Searched { get; }

            IReadOnlyReactiveProperty<bool> Searching { get; }

            void BeginSearch(string queryString, bool invalidateCache);
        }

        private readonly ISearchViewSource _viewSource;

        public IReadOnlyList<TaskListViewItem> Items => _viewSource.Items;

        public TaskListViewModel.IItemsChanges ItemsChanges => _viewSource.ItemsChanges;

        public string QueryString => _viewSource.QueryString;

        public IObservable<Unit> Searched => _viewSource.Searched;

        /// <summary>
        /// Maps the searching flag to a view visibility and delivers it on the main thread, since
        /// Android views may only be changed from there.
        /// </summary>
        public IObservable<ViewStates> GlobalIndicatorVisibility =>
            _viewSource.Searching.Select(x => x.ToViewState()).ObserveOnMainThread();

        public TaskSearchViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            _viewSource = TaskListViewModel.CreateSearchViewSource(this);
        }

        public Task InitializeAsync()
        {
            // An empty query starts a fresh screen; preparation then runs a search with the cache
            // cleared.
            return PrepareAsync(new SerializableData {QueryString = ""});
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData {QueryString = QueryString};
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            // Preparation discards cached results instead of reusing them.
            _viewSource.BeginSearch(data.QueryString, invalidateCache: true);
            return Task.CompletedTask;
        }

        public void UpdateQueryString(string queryString)
        {
            // Query edits reuse cached data, unlike preparation.
            _viewSource.BeginSearch(queryString, invalidateCache: false);
        }

        public bool IsSearchRestricted()
        {
            // Reads the current plan's value at call time, so later plan changes need another
            // call; restricted means the SearchRange feature is off.
            return !GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value
                .IsEnabled(PlanFeature.SearchRange);
        }

        public Task ToggleStatusAsync(TaskListViewItem.Task item)
        {
            // Flips the item's current finished state and runs the update on the thread pool so
            // the caller's thread is not held.
            return Task.Run(() => _viewSource.SetStatus(item.UnsafeGetRawItem(), !item.IsFinished));
        }

        public Task ToggleStarAsync(TaskListViewItem.Task item)
        {
            return Task.Run(() => _viewSource.SetStar(item.UnsafeGetRawItem(), !item.IsStarred));
        }

        public async Task<IReadOnlyList<ItemWithIndex<TaskListViewItem.Task>>> MarkAsDeletedAsync(
            IReadOnlyList<TaskListViewItem.Task> items
        )
        {
            // Returns an empty array without starting any tasks.
            if (items.IsEmpty()) return Array.Empty<ItemWithIndex<TaskListViewItem.Task>>();

            // Marks all items concurrently; Task.WhenAll keeps input order, so the flattened
            // entries follow the order of items, e.g. two items yielding one entry each give a
            // two-element array.
            return (await Task.WhenAll(items.Select(item => _viewSource.MarkAsDeletedAsync(item)))).SelectMany(
                x => x
            ).ToArray();
        }

        public void UnmarkAsDeleted(IReadOnlyList<TaskListViewItem.Task> items)
        {
            _viewSource.UnmarkAsDeleted(items);
        }

        public Task CommitDeletionAsync(IReadOnlyList<TaskListViewItem.Task> items)
        {
            return _viewSource.CommitDeletionAsync(items);
        }

        /// <summary>
        /// Search results cannot be reordered, so every reordering member throws
        /// NotSupportedException.
        /// </summary>
        MultiItemReorderingSelection<TaskListViewItem.Task>
            ITaskListAdapterViewModel.GetReorderingSelection(TaskListViewItem selectedItem)
        {
            throw new NotSupportedException();
        }

        MultiItemReorderingResult<TaskListViewItem.Task>
            ITaskListAdapterViewModel.MoveItemsAndGetActualTarget(
                MultiItemReorderingSelection<TaskListViewItem.Task> selection,
                TaskListViewItem toItem
            )
        {
            throw new NotSupportedException();
        }

        Task ITaskListAdapterViewModel.CommitReorderAsync(
            MultiItemReorderingSelection<TaskListViewItem.Task> selection,
            TaskListViewItem.Task toItem,
            ReorderingDirection direction
        )
        {
            throw new NotSupportedException();
        }

        void ITaskListAdapterViewModel.CancelReorder(MultiItemReorderingSelection<TaskListViewItem.Task> selection)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resource ids are resolved through the base class's GetResourceString.
        /// </summary>
        string IStringResourceResolver.Resolve(
            [StringRes] int stringResourceId
        ) => GetResourceString(stringResourceId);
    }
}
