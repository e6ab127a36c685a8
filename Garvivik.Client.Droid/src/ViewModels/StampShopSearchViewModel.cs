/*
 * Exposes a stamp shop search through a lazily created StampShopSearch model. The search text,
 * search state and result items all read through to that model, which is built on the first access
 * of any of them.
 */
using System.Collections.Generic;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels;

public class StampShopSearchViewModel : JsonViewModelBase<StampShopSearchViewModel.SerializableData>
{
    public class SerializableData
    {
        public required string SearchText { get; init; }
    }

    private readonly System.Lazy<StampShopSearch> _lazySearchModel;

    private StampShopSearch SearchModel => _lazySearchModel.Value;

    public string SearchText => SearchModel.SearchText;
    public IReadOnlyReactiveProperty<StampShopState> SearchState => SearchModel.State;
    public IReadOnlyList<StampShopSearchResultItem> SearchResultItems => SearchModel.ResultItems;
}
