/*
 * Wraps one owned stamp set by pairing the server's status entry with the locally stored position
 * record. Display state is read from these two sources: hidden comes from the local record,
 * disabled from the server status. Remove and UpdatePosition change the position record in place
 * and write it through the repository passed in by StampManager, which owns the transaction. The
 * thumbnail is downloaded once per item and cached as a task.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Stamp
{
    public class StampManagerItem : IOrderableStampSet
    {
        [NotNull] private readonly UserStampSetStatus.StatusEntry _entry;
        [NotNull] private readonly UserStampSetPositionData _positionData;
        [NotNull] private readonly DirectoryPath _baseDirectory;
        private Task<FilePath>? _thumbnailDownloader;

        public StampSetId Id => _entry.StampSetId;

        public StampSetCommodityId? CommodityId => _entry.StampSetCommodityId;

        public StampSetCommoditySKUId? CommoditySKUId => _entry.StampSetCommoditySKUId;

        public string Name => _entry.Name;

        /// <summary>
        /// Comes from the local hidden flag, not from the server status.
        /// </summary>
        public bool IsDeleted => _positionData.Hidden;

        /// <summary>
        /// Any status other than Activated counts as disabled.
        /// </summary>
        public bool IsDisabled => _entry.Status != StampSetStatus.Activated;

        public int Position => _positionData.Position;

        public JstServerDateTime PurchaseDateTime => _entry.AssignedAt;

        public JstClientDateTime DownloadDateTime => _positionData.DownloadedAt;

        public JstServerDateTime? ExpiringDateTime => _entry.UsableUntil;

        public StampManagerItem(
            UserStampSetStatus.StatusEntry entry,
            [NotNull] UserStampSetPositionData positionData,
            DirectoryPath baseDirectory)
        {
            _entry = entry;
            _positionData = positionData;
            _baseDirectory = baseDirectory;
        }

        public void Remove(UserId userid, IStampSetPositionRepository repo, JstClientDateTime now)
        {
            // Position -1 together with Hidden marks the set as removed from the visible list. The
            // caller commits the write through its transaction.
            _positionData.Position = -1;
            _positionData.Hidden = true;
            _positionData.ClientUpdatedAt = now;
            repo.Update(_positionData);
        }

        public void UpdatePosition(int position, UserId userId, IStampSetPositionRepository repo, JstClientDateTime now)
        {
            // An unchanged position causes no write and keeps ClientUpdatedAt as it was.
            if (_positionData.Position == position) return;

            _positionData.Position = position;
            _positionData.ClientUpdatedAt = now;
            repo.Update(_positionData);
        }

        public Task<FilePath> GetThumbnailAsync()
        {
            // The first call starts the download and later calls share the cached task. A failed
            // download is therefore not retried for this item.
            return _thumbnailDownloader ?? (_thumbnailDownloader = InternalGetThumbnailAsync());
        }

        private async Task<FilePath> InternalGetThumbnailAsync()
        {
            var file = StampManager.GetThumbnailFile(Id, _baseDirectory);

            try
            {
                var apiClient = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);

                // Sets bought as commodities use the commodity id in the asset path, e.g.
                // "stamp/thumbnail/12.png" for a commodity value of 12. Sets without a commodity
                // use the builtin path keyed by the stamp set id.
                if (CommodityId.HasValue)
                {
                    var bytes = await apiClient.Asset.GetInShopAsync(
                        $"stamp/thumbnail/{StampSetCommodityId.UnsafeGetValue(CommodityId.Value)}.png");

                    await file.AsDestructive().WriteAsync(bytes);
                }
                else
                {
                    var bytes = await apiClient.Asset.GetInShopAsync(
                        $"stamp/thumbnail/builtin/{StampSetId.UnsafeGetValue(Id)}.png");

                    await file.AsDestructive().WriteAsync(bytes);
                }
            }
            catch
            {
                file.AsDestructive().Delete();
            }

            return file;
        }
    }
}
