/*
 * Ties the cached updater to a view-model adapter. The constructor hands the adapter a reload
 * operation that, on each reload, pulls a fresh list from GetItemsCore and diffs it into the
 * adapter passed to Reload. The adapter that triggers the reload also receives the notifications.
 */
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Components;

public abstract class CachedViewModelRecyclerViewUpdater<TViewModel, TItem> : CachedRecyclerViewUpdater<TItem>
    where TViewModel : IViewModel
{
    public ViewModelRecyclerViewAdapter<TViewModel> ViewModelAdapter { get; }
    protected TViewModel ViewModel { get; }

    public CachedViewModelRecyclerViewUpdater(ViewModelRecyclerViewAdapter<TViewModel> adapter, TViewModel viewModel)
    {
        ViewModelAdapter = adapter;
        ViewModel = viewModel;

        ViewModelAdapter.InjectReloadOperation(new ReloadOperation(this));
    }

    /// <summary>
    /// Called on every reload. It should return the complete current list, because the result
    /// replaces Items and is diffed against the previous list.
    /// </summary>
    protected abstract IReadOnlyList<TItem> GetItemsCore();

    private class ReloadOperation : IViewModelRecyclerViewAdapterReloadOperation
    {
        private readonly CachedViewModelRecyclerViewUpdater<TViewModel, TItem> _updater;

        public ReloadOperation(CachedViewModelRecyclerViewUpdater<TViewModel, TItem> updater)
            => _updater = updater;

        public void Reload(RecyclerView.Adapter adapter)
            => _updater.SetItems(_updater.GetItemsCore(), adapter);
    }
}
