/*
 * Chooses which of three views a search screen shows: an initial view while the query is empty,
 * and otherwise an empty-result view or the result list. The choice is recomputed at construction
 * and on adapter resets, insertions and removals. The query is only read at those moments, so a
 * query change on its own does not update the views.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Components
{
    public class RecyclerViewAdapterSearchResultStatesViewObserver : RecyclerView.AdapterDataObserver
    {
        private readonly RecyclerView _recyclerView;
        private readonly View _initialView;
        private readonly View _emptyView;
        private readonly IReadOnlyReactiveProperty<string> _searchQuery;


        public RecyclerViewAdapterSearchResultStatesViewObserver(RecyclerView recyclerView, IReadOnlyReactiveProperty<string> searchQuery, View initialView, View emptyView)
        {
            _recyclerView = recyclerView;
            _searchQuery = searchQuery;
            _initialView = initialView;
            _emptyView = emptyView;

            UpdateViewState();
        }


        public override void OnChanged()
        {
            UpdateViewState();
        }

        public override void OnItemRangeInserted(int positionStart, int itemCount)
        {
            UpdateViewState();
        }

        public override void OnItemRangeRemoved(int positionStart, int itemCount)
        {
            UpdateViewState();
        }

        private void UpdateViewState()
        {
            var adapter = _recyclerView.GetAdapter();

            // Any items means not empty. A plain adapter with no items is empty. A view-model
            // adapter with no items is empty only once Prepared is true.
            bool IsEmpty()
            {
                if (adapter.ItemCount > 0)
                {
                    return false;
                }

                if (adapter is not IViewModelRecyclerViewAdapter viewModelRecyclerViewAdapter)
                {
                    return true;
                }

                return viewModelRecyclerViewAdapter.ViewModel.Prepared.Value;
            }

            if (string.IsNullOrEmpty(_searchQuery.Value))
            {
                _recyclerView.Visibility = ViewStates.Gone;
                _emptyView.Visibility = ViewStates.Gone;
                _initialView.Visibility = ViewStates.Visible;
            }
            else
            {
                _initialView.Visibility = ViewStates.Gone;

                // Exactly one of the two views is shown, and the switch is instant, with no fade
                // or alpha change.
                var isEmpty = IsEmpty();

                _emptyView.Visibility = isEmpty.ToViewState();
                _recyclerView.Visibility = (!isEmpty).ToViewState();
            }
        }
    }
}
