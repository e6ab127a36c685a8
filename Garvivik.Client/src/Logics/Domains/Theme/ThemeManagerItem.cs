/*
 * Wraps one owned theme's server status entry for display and provides a cached thumbnail
 * download. Name, dates and ids are read straight from the entry, and the theme counts as disabled
 * unless its status is Activated. The thumbnail file path comes from ThemeManager.GetThumbnailFile
 * under the directory given at construction.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Theme
{
    public class ThemeManagerItem
    {
        [NotNull] private readonly UserThemeStatus.StatusEntry _entry;
        [NotNull] private readonly DirectoryPath _baseDirectory;
        private Task<FilePath>? _thumbnailDownloader;

        public ThemeManagerItem(UserThemeStatus.StatusEntry entry, [NotNull] DirectoryPath baseDirectory)
        {
            _entry = entry;
            _baseDirectory = baseDirectory;
        }

        public ThemeId Id => _entry.ThemeId;

        public ThemeCommodityId? CommodityId => _entry.ThemeCommodityId;

        public ThemeCommoditySKUId? CommoditySKUId => _entry.ThemeCommoditySKUId;

        public string Name => _entry.Name;

        public bool IsDisabled => _entry.Status != ThemeStatus.Activated;

        public JstServerDateTime PurchaseDateTime => _entry.AssignedAt;

        public JstServerDateTime? ExpiringDateTime => _entry.UsableUntil;

        public Task<FilePath> GetThumbnailAsync()
        {
            // The first call starts the download and every later call returns the same task, so a
            // failed download is never retried for this item.
            return _thumbnailDownloader ?? (_thumbnailDownloader = InternalGetThumbnailAsync());
        }

        private async Task<FilePath> InternalGetThumbnailAsync()
        {
            var file = ThemeManager.GetThumbnailFile(Id, _baseDirectory);

            try
            {
                var apiClient = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);

                // Commodity themes load "theme/thumbnail/<commodity>/cover.png" and others load
                // the builtin path keyed by the theme id, e.g.
                // "theme/thumbnail/builtin/3/cover.png" for a theme value of 3.
                if (CommodityId.HasValue)
                {
                    var bytes = await apiClient.Asset.GetInShopAsync(
                        $"theme/thumbnail/{ThemeCommodityId.UnsafeGetValue(CommodityId.Value)}/cover.png");

                    await file.AsDestructive().WriteAsync(bytes);
                }
                else
                {
                    var bytes = await apiClient.Asset.GetInShopAsync(
                        $"theme/thumbnail/builtin/{ThemeId.UnsafeGetValue(Id)}/cover.png");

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
