/*
 * Defines a fully loaded shop item, the object StampShopDetailBase exposes and asks to purchase.
 * It covers text fields, status streams, contained stamps, related items and links, image
 * accessors and the purchase call. Subclasses receive the directory for downloaded files and share
 * GetFileInShopAsync to write shop assets into it.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public abstract class StampShopItemDetailBase
    {
        protected DirectoryPath BaseDirectory { get; }

        protected StampShopItemDetailBase(DirectoryPath baseDirectory)
        {
            BaseDirectory = baseDirectory;
        }

        public abstract StampSetId StampSetId { get; }
        public abstract IReadOnlyReactiveProperty<StampSetStatus> Status { get; }
        public abstract string Name { get; }
        public abstract string Price { get; }
        public abstract string Description { get; }
        public abstract string Copyright { get; }
        public abstract int DurationDays { get; }
        public abstract bool IsNew { get; }
        public abstract bool IsFreeItem { get; }
        public abstract string Notification { get; }
        public abstract string PlanAppealDescription { get; }
        public abstract IReadOnlyReactiveProperty<ShopItemClientStatus> ItemStatus { get; }
        public abstract StampId[] StampsContained { get; }
        [ItemNotNull]
        public abstract StampShopRelatedItem[] RelatedItems { get; }
        public abstract System.Collections.Generic.IReadOnlyList<ShopExternalLinkItem> ExternalLinks { get; }
        public abstract Task<FilePath> GetStampImageFileAsync(StampId stampId);
        public abstract Task<FilePath> GetThumbnailImageFileAsync();
        public abstract Task<FilePath> GetUsageImageFileAsync();
        public abstract Task<IShopItemPurchaseResult> PurchaseAndDownloadAsync();

        /// <summary>
        /// Returns the given file path in every case. A null asset path skips the download, and a
        /// failed download or write deletes the file, so the returned path may point to no file.
        /// </summary>
        protected static async Task<FilePath> GetFileInShopAsync(FilePath file, string path)
        {
            if (path == null) return file;
            try
            {
                var a = new GarvivikApiClient().Asset;
                await file.AsDestructive().WriteAsync(await a.GetInShopAsync(path));
            }
            catch
            {
                file.AsDestructive().Delete();
            }

            return file;
        }
    }
}
