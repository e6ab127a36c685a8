/*
 * Exposes a theme shop search through a lazily created ThemeShopSearch model. The search text,
 * search state and result items all read through to that model, which is built on the first access
 * of any of them.
 */
using System.Collections.Generic;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels;

public class ThemeShopSearchViewModel : JsonViewModelBase<ThemeShopSearchViewModel.SerializableData>
{
    public class SerializableData
    {
        public required string SearchText { get; init; }
    }

    private readonly System.Lazy<ThemeShopSearch> _lazySearchModel;

    private ThemeShopSearch SearchModel => _lazySearchModel.Value;

    public string SearchText => SearchModel.SearchText;
    public IReadOnlyReactiveProperty<ThemeShopState> SearchState => SearchModel.State;
    public IReadOnlyList<ThemeShopSearchResultItem> SearchResultItems => SearchModel.ResultItems;
}
