/*
 * Wraps one stamp set the user holds: its stored position row, its server-side status and the
 * stamps it contains, plus a tab image cached per set and asset version under the cache directory.
 * Availability combines the hidden flag with an Activated status. Tab images are fetched from the
 * asset API only when missing, UpdateAssets clears older version folders before fetching the
 * current one, and EnsureDownloadAsync fetches the tab image together with every stamp image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Stamps
{
    public class GarvivikStampSet : IOrderableStampSet
    {
        /// <summary>
        /// Lazy so GarvivikApplication.Current is read on first use rather than when the type
        /// loads.
        /// </summary>
        private static readonly Lazy<DirectoryPath> _baseDirectory = new Lazy<DirectoryPath>(
            () => GarvivikApplication.Current.Directories.Cache.ChildDirectory("StampSets")
        );

        private readonly UserStampSetPositionData _data;
        private readonly UserStampSetStatus.StatusEntry _status;

        public StampSetId Id => _data.StampSetId;
        public int AssetVersion { get; }

        public IReadOnlyDictionary<StampId, GarvivikStamp> Stamps { get; }
        public int Position => _data.Position;
        /// <summary>
        /// Purchase time comes from the server status, download time from the local position row.
        /// </summary>
        public JstServerDateTime PurchaseDateTime => _status.AssignedAt;
        public JstClientDateTime DownloadDateTime => _data.DownloadedAt;

        public GarvivikStampSet(UserStampSetPositionData data, UserStampSetStatus.StatusEntry status, IEnumerable<GarvivikStamp> stamps, int stampSetAssetVersion)
        {
            _data = data;
            _status = status;
            // ToDictionary throws ArgumentException if two stamps share an id.
            Stamps = stamps.ToDictionary(x => x.Id);
            AssetVersion = stampSetAssetVersion;
        }

        public bool CanShowInStampPlacement
            => !_data.Hidden;

        /// <summary>
        /// Stricter than CanShowInStampPlacement: a visible set whose status is not Activated is
        /// not available.
        /// </summary>
        public bool IsAvailable
            => !_data.Hidden && _status.Status == StampSetStatus.Activated;

        [ItemNotNull]
        public Task<FilePath> GetTabImageFileAsync()
            => GetTabImageFileCoreAsync(Id, AssetVersion);

        private static async Task<FilePath> GetTabImageFileCoreAsync(StampSetId id, int assetVersion)
        {
            var directoryName = GetStampSetDirectoryName(id, assetVersion);
            var directory = _baseDirectory.Value.ChildDirectory(directoryName).EnsureCreated();
            var file = directory.ChildFile("tab_image.png").AsDestructive();

            if (file.Exists()) { return file; }

            try
            {
                var client = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                file.Write(await client.Asset.GetStampSetTabImageAsync(id, assetVersion));
            }
            catch
            {
                // On failure the file is deleted and its path still returned, so callers see a
                // missing file and the next call retries.
                file.Delete();
            }

            return file;
        }

        private static string GetStampSetDirectoryName(StampSetId id, int version)
            => version >= 2 ? $"{StampSetId.UnsafeGetValue(id)}-v{version}" : $"{StampSetId.UnsafeGetValue(id)}";

        public static async Task UpdateAssets(StampSetId id, int version)
        {
            try
            {
                // Removes every earlier version folder, from version - 1 down to 1; logging a
                // failure below does not stop the fetch of the current tab image.
                for (var i = version - 1; 0 < i; i--)
                {
                    var directoryName = GetStampSetDirectoryName(id, i);
                    var directory = _baseDirectory.Value.ChildDirectory(directoryName);
                    if (directory.Exists()) { directory.AsDestructive().DeleteAll(); }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"❌ スタンプセットの古いアセット削除に失敗しました。 StampSetId: {id}, NewAssetVersion: {version}, Error: {e.Message}");
            }

            await GetTabImageFileCoreAsync(id, version);
        }

        public Task EnsureDownloadAsync()
            => Task.Run(() => Task.WhenAll(Stamps.Values.Select(x => x.GetImageFileAsync()).StartWith(GetTabImageFileAsync())));
    }
}
