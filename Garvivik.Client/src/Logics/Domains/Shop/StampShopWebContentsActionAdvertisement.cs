/*
 * An advertisement whose link opens an in-app web contents action.
 */
using System.Linq;
using JetBrains.Annotations;
using Mio;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public class StampShopWebContentsActionAdvertisement : StampShopAdvertisementBase
    {
        [NotNull]
        public WebContentsAction Action { get; }

        [NotNull]
        public string TrackEventAdType { get; }

        public StampShopWebContentsActionAdvertisement(
            [NotNull] WebContentsAction action, [NotNull] string bannerImageUri, [NotNull] DirectoryPath baseDirectory)
            : base(bannerImageUri, baseDirectory)
        {
            Action = action;
            TrackEventAdType = bannerImageUri
                .Split('/')
                .Last()
                .Split('@', '.')
                .First();
        }
    }
}
