/*
 * Represents a single stamp by id and keeps its PNG image in a folder per stamp and asset version
 * under the cache directory, downloading it from the asset API only when the file is missing. The
 * instance method reads the asset version from the stamp master and delegates to the static
 * loader; UpdateAsset deletes the folders of older versions before fetching the current one.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Stamps
{
    public class GarvivikStamp
    {
        /// <summary>
        /// Lazy so the cache directory is resolved on first use, not when the type loads, since it
        /// needs GarvivikApplication.Current to exist.
        /// </summary>
        private static readonly Lazy<DirectoryPath> _baseDirectory = new Lazy<DirectoryPath>(
            () => GarvivikApplication.Current.Directories.Cache.ChildDirectory("Stamps")
        );

        public Shared.StampId Id { get; }

        public GarvivikStamp(Shared.StampId id)
        {
            Id = id;
        }

        [ItemNotNull]
        public static async Task<FilePath> GetImageFileAsync(Shared.StampId id, int assetVersion)
        {
            // The folder name encodes the version, so an updated asset never reuses an older
            // cached image.
            var directoryName = GetStampDirectoryName(id, assetVersion);
            var directory = _baseDirectory.Value.ChildDirectory(directoryName).EnsureCreated();
            var file = directory.ChildFile("stamp.png").AsDestructive();

            if (file.Exists()) { return file; }

            try
            {
                var client = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                file.Write(await client.Asset.GetStampAsync(id, assetVersion));
            }
            catch
            {
                // Any download or write failure removes the file, so the returned path then points
                // at nothing and the next call tries the download again.
                file.Delete();
            }

            return file;
        }

        private static string GetStampDirectoryName(Shared.StampId id, int version)
            => version >= 2 ? $"{Shared.StampId.UnsafeGetValue(id)}-v{version}" : $"{Shared.StampId.UnsafeGetValue(id)}";

        public static async Task UpdateAsset(Shared.StampId id, int assetVersion)
        {
            try
            {
                // For assetVersion 3 this deletes the folders for versions 2 and 1 ("42-v2", then
                // "42"); for 1 or less the loop body never runs.
                for (var i = assetVersion - 1; 0 < i; i--)
                {
                    var directoryName = GetStampDirectoryName(id, i);
                    var directory = _baseDirectory.Value.ChildDirectory(directoryName);
                    if (directory.Exists()) { directory.AsDestructive().DeleteAll(); }
                }
            }
            catch (Exception e)
            {
                // Cleanup errors are only logged, so the current version is still fetched below.
                Logger.Error($"❌ スタンプの古いアセット削除に失敗しました。 StampSetId: {id}, NewAssetVersion: {assetVersion}, Error: {e.Message}");
            }

            await GetImageFileAsync(id, assetVersion);
        }

        [ItemNotNull]
        public Task<FilePath> GetImageFileAsync()
        {
            GarvivikApplication.Current.Repositories.Master.StampByStampId.Value.TryGetValue(Id, out var master);
            // A stamp absent from the master falls back to version 1, the unsuffixed folder.
            var version = master?.AssetVersion ?? 1;
            return GetImageFileAsync(Id, version);
        }

        [ItemNotNull]
        public Task<FilePath> GetThumbnailImageFileAsync()
            => GetImageFileAsync();
    }
}
