/*
 * Holds the theme shop listing models: a campaign view that loads only the free items, and item
 * classes that each wrap one commodity entry from the listing response. ThemeShopForCampaign calls
 * ThemeShopClient.GetItemsOrNullAsync and publishes the free list and a load state through
 * reactive properties. Each item class exposes the entry's fields and takes its sort key from one
 * of three optional order values. Each item downloads its cover image into the shared base
 * directory at most once.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Commerce;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public class ThemeShopForCampaign
    {
        /// <summary>
        /// Same temp folder as the detail screens; it is created on first use and handed to each
        /// item for its cover file.
        /// </summary>
        internal readonly Lazy<DirectoryPath> BaseDirectory = new(() => GarvivikApplication.Current.Directories.Temp.ChildDirectory("ThemeShop").EnsureCreated());

        private readonly ReactiveProperty<ThemeShopState> _state = new(ThemeShopState.Initial);
        public IReadOnlyReactiveProperty<ThemeShopState> State => _state;

        private readonly ReactiveProperty<System.Collections.Generic.IReadOnlyList<ThemeShopFreeItem>> _items = new(Array.Empty<ThemeShopFreeItem>());
        public IReadOnlyReactiveProperty<System.Collections.Generic.IReadOnlyList<ThemeShopFreeItem>> Items => _items;

        public void RefreshAll()
        {
            GetAllAsync().Forget();
        }

        /// <summary>
        /// Clears the list and sets Loading before the request, so observers do not see old items
        /// while loading. On failure the list stays empty and State becomes Offline. The paid lists
        /// and new-item flags of the bundle are not used here.
        /// </summary>
        private async Task<Unit> GetAllAsync()
        {
            _state.Value = ThemeShopState.Loading;

            _items.Value = Array.Empty<ThemeShopFreeItem>();

            var shopClient = new ThemeShopClient();
            var optionalItems = await shopClient.GetItemsOrNullAsync(BaseDirectory.Value, ThemeShopType.Default);
            if (optionalItems == null)
            {
                _state.Value = ThemeShopState.Offline;
            }
            else
            {
                _items.Value = optionalItems.FreeItems;
                _state.Value = ThemeShopState.Loaded;
            }

            return Unit.Default;
        }
    }

    /// <summary>
    /// Read-only view over one CommodityEntry; IsNew tests the NewItem bit of the entry's
    /// decoration flags.
    /// </summary>
    public abstract class ThemeShopItemBase
    {
        private readonly DirectoryPath _baseDirectory;

        /// <summary>
        /// Holds the download started by the first GetImageFileAsync call. Every later call returns
        /// this same task, including after a failed download.
        /// </summary>
        private Task<FilePath>? _imageTask;

        public abstract int Order { get; }

        protected GetThemeCommoditiesResponse.CommodityEntry Commodity { get; }

        public ThemeCommodityId ThemeCommodityId => Commodity.ThemeCommodityId;

        public ThemeCommoditySKUId ThemeCommoditySKUId => Commodity.ThemeCommoditySKUId;

        public string Name => Commodity.Name;

        public string Price => Commodity.Price;

        public bool IsNew => Commodity.Decorations.HasFlag(ShopItemDecorations.NewItem);

        protected ThemeShopItemBase(GetThemeCommoditiesResponse.CommodityEntry commodity, DirectoryPath baseDirectory)
        {
            Commodity = commodity;
            _baseDirectory = baseDirectory;
        }

        // Normal, Campaign用
        public Task<FilePath> GetImageFileAsync()
        {
            if (_imageTask != null) return _imageTask;

            _imageTask = InternalGetImageAsync();
            return _imageTask;
        }

        /// <summary>
        /// Writes to a new GUID-named file so that items never share a file, using a server path
        /// built from the commodity id. If the fetch or write throws, the file is deleted and its
        /// path is still returned. The caller therefore gets a path that may not exist instead of
        /// an exception.
        /// </summary>
        private async Task<FilePath> InternalGetImageAsync()
        {
            var file = _baseDirectory.ChildFile($"ThemeCover_{Guid.NewGuid():N}.png");

            var fn = $"theme/thumbnail/{ThemeCommodityId.UnsafeGetValue(ThemeCommodityId)}/cover.png";
            try
            {
                var apiClient = new GarvivikApiClient().Asset;
                await file.AsDestructive().WriteAsync(await apiClient.GetInShopAsync(fn));
            }
            catch
            {
                file.AsDestructive().Delete();
            }

            return file;
        }
    }

    public class ThemeShopFreeItem : ThemeShopItemBase
    {
        /// <summary>
        /// The null-forgiving access relies on the constructor having rejected entries without
        /// FreeOrder.
        /// </summary>
        public override int Order => Commodity.FreeOrder!.Value;

        public ThemeShopFreeItem(GetThemeCommoditiesResponse.CommodityEntry commodity, DirectoryPath baseDirectory)
            : base(commodity, baseDirectory)
        {
            // Entries without FreeOrder are rejected. GetItemsOrNullAsync filters on FreeOrder
            // first, so its calls pass this check.
            if (!commodity.FreeOrder.HasValue) throw new ArgumentException("FreeOrder cannot be null.");
        }
    }

    public class ThemeShopSalesOrderedItem : ThemeShopItemBase
    {
        public override int Order => Commodity.SalesOrder!.Value;

        public int SalesRank => Commodity.SalesRank;

        /// <summary>
        /// Tests the SalesRankPickup bit of the entry's decoration flags.
        /// </summary>
        public bool IsSalesRankPickup => Commodity.Decorations.HasFlag(ShopItemDecorations.SalesRankPickup);

        public ThemeShopSalesOrderedItem(GetThemeCommoditiesResponse.CommodityEntry commodity, DirectoryPath baseDirectory)
            : base(commodity, baseDirectory)
        {
            if (!commodity.SalesOrder.HasValue) throw new ArgumentException("SalesOrder cannot be null.");
        }
    }

    public class ThemeShopReleaseOrderedItem : ThemeShopItemBase
    {
        /// <summary>
        /// Relies on the constructor check below, like the other two item classes.
        /// </summary>
        public override int Order => Commodity.ReleaseOrder!.Value;

        public ThemeShopReleaseOrderedItem(GetThemeCommoditiesResponse.CommodityEntry commodity, DirectoryPath baseDirectory)
            : base(commodity, baseDirectory)
        {
            if (!commodity.ReleaseOrder.HasValue) throw new ArgumentException("ReleaseOrder cannot be null.");
        }
    }
}
