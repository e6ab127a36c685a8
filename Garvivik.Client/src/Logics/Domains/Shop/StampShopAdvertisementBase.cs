/*
 * Shared image handling for downloadable banner advertisements. GetImageFileAsync starts a single
 * download per instance into a uniquely named file under the given directory and caches the task.
 * Later callers receive the same task, whether it is still running or already finished.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public abstract class StampShopAdvertisementBase : IStampShopAdvertisement
    {
        [NotNull] private readonly string _bannerImageUri;

        [NotNull] private readonly DirectoryPath _baseDirectory;

        [CanBeNull] private Task<FilePath> _imageTask;

        protected StampShopAdvertisementBase([NotNull] string bannerImageUri, [NotNull] DirectoryPath baseDirectory)
        {
            _bannerImageUri = bannerImageUri;
            _baseDirectory = baseDirectory;
        }

        public Task<FilePath> GetImageFileAsync()
        {
            // Caching the task rather than the file means concurrent awaits share one download. A
            // failed download is cached as well, so it is never retried on this instance.
            if (_imageTask != null) return _imageTask;

            _imageTask = InternalGetImageFileAsync();

            return _imageTask;
        }

        private async Task<FilePath> InternalGetImageFileAsync()
        {
            // A fresh GUID ("N" format, 32 hex digits without hyphens) gives each instance its own
            // file, so two advertisements never overwrite each other's banner.
            var file = _baseDirectory.ChildFile($"StampShopBanner_{Guid.NewGuid():N}.png").AsDestructive();

            try
            {
                var apiClient = new GarvivikApiClient(GarvivikApplication.Current.UserContext, null);
                var bytes = await apiClient.Asset.GetInShopAsync(_bannerImageUri);
                await file.WriteAsync(bytes);
            }
            catch
            {
                file.Delete();
            }

            return file;
        }
    }
}
