/*
 * Wraps one entry of the storefront listing for display, reading name, price, ids and decoration
 * flags from it and downloading its thumbnail into the given directory on demand. The two
 * subclasses each require one ordering value to be present, matching the lists that
 * StampShopClient builds.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Commerce;
using Mio;
using Mio.Destructive;
using StampEntry = Garvivik.Shared.Responses.Commerce.GetStampSetCommoditiesResponse.CommodityEntry;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public abstract class StampShopItemBase
    {
        private readonly DirectoryPath _baseDirectory;
        private Task<FilePath> _imageTask;
        protected StampEntry Commodity { get; }
        public StampSetCommoditySKUId SKUId => Commodity.StampSetCommoditySKUId;

        public StampSetCommodityId StampSetCommodityId => Commodity.StampSetCommodityId;

        public string Name => Commodity.Name;

        public string Price => Commodity.Price;
        public bool IsNew => Commodity.Decorations.HasFlag(ShopItemDecorations.NewItem);

        protected StampShopItemBase(StampEntry commodity, DirectoryPath baseDirectory)
        {
            this.Commodity = commodity;
            _baseDirectory = baseDirectory;
        }

        /// <summary>
        /// The first call starts the download and later calls return the same task, so the
        /// thumbnail is fetched once per item object. Because GetImageFileAsyncImpl catches its own
        /// errors, a failed download is cached as well and is not retried.
        /// </summary>
        public Task<FilePath> GetImageFileAsync()
        {
            if (_imageTask != null) return _imageTask;
            _imageTask = GetImageFileAsyncImpl();
            return _imageTask;
        }
        
        private async Task<FilePath> GetImageFileAsyncImpl()
        {
            // The random GUID, formatted with N as 32 hex digits, keeps file names distinct even
            // for two objects of the same commodity.
            var file = _baseDirectory.ChildFile(
                $"Item_{StampSetCommodityId.UnsafeGetValue(StampSetCommodityId)}_{Guid.NewGuid():N}.png");
            try
            {
                var path = $"stamp/thumbnail/{StampSetCommodityId.UnsafeGetValue(StampSetCommodityId)}.png";
                var a = new GarvivikApiClient().Asset;
                await file.AsDestructive().WriteAsync(await a.GetInShopAsync(path));
            }
            catch
            {
                // On failure the partly written file is deleted but its path is still returned, so
                // the caller may receive a path with no file behind it.
                file.AsDestructive().Delete();
            }
            return file;
        }
    }

    public class StampShopSalesOrderedItem : StampShopItemBase
    {

        /// <summary>
        /// Value cannot throw here because the constructor rejects entries whose SalesOrder is
        /// null; ReleaseOrder below relies on the same check.
        /// </summary>
        public int SalesOrder => Commodity.SalesOrder.Value;

        public int SalesRank => Commodity.SalesRank;
        public bool IsSalesRankPickup => Commodity.Decorations.HasFlag(ShopItemDecorations.SalesRankPickup);

        public StampShopSalesOrderedItem(StampEntry commodity, DirectoryPath baseDirectory) :
            base(commodity, baseDirectory)
        {
            if (commodity.SalesOrder == null)
                throw new ArgumentException($"{nameof(SalesOrder)} cannot be null.");
        }
    }

    public class StampShopReleaseOrderedItem : StampShopItemBase
    {
        public int ReleaseOrder => Commodity.ReleaseOrder.Value;

        public StampShopReleaseOrderedItem(StampEntry commodity, DirectoryPath baseDirectory)
            : base(commodity, baseDirectory)
        {
            if (commodity.ReleaseOrder == null)
                throw new ArgumentException($"{nameof(ReleaseOrder)} cannot be null.");
        }
    }
}
