/*
 * Serves as the advertisement when there is none: a single shared instance whose image request
 * completes at once, with no download and no file written.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Mio;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public class EmptyStampShopAdvertisement : IStampShopAdvertisement
    {
        [PublicAPI]
        public static readonly EmptyStampShopAdvertisement Instance = new EmptyStampShopAdvertisement();

        private EmptyStampShopAdvertisement()
        {
        }

        public Task<FilePath> GetImageFileAsync()
        {
            return Task.FromResult(new FilePath(""));
        }
    }
}
