/*
 * Declares two separate advertisement contracts, one for the stamp shop and one for the theme
 * shop, each producing an image file path asynchronously.
 */
using Garvivik.Client.Packaging;
using Garvivik.Client.Repositories;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Logics.Domains.Theme;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Mio;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public interface IStampShopAdvertisement
    {
        /// <summary>
        /// Callers await the returned task to obtain the image's file path.
        /// </summary>
        Task<FilePath> GetImageFileAsync();
    }

    public interface IThemeShopAdvertisement
    {
        Task<FilePath> GetImageFileAsync();
    }
}
