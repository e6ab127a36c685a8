/*
 * An advertisement whose link opens an https web page. It keeps the link as the string originally
 * given.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Mio;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public class StampShopWebPageAdvertisement : StampShopAdvertisementBase
    {
        [NotNull]
        public string Uri { get; }

        [NotNull]
        public string TrackEventAdType { get; }

        public StampShopWebPageAdvertisement(
            [NotNull] Uri bannerHrefUri, [NotNull] string bannerImageUri, [NotNull] DirectoryPath baseDirectory)
            : base(bannerImageUri, baseDirectory)
        {
            // OriginalString returns the link exactly as the server sent it, not the form that Uri
            // normalises.
            Uri = bannerHrefUri.OriginalString;
            TrackEventAdType = bannerImageUri
                .Split('/')
                .Last()
                .Split('@', '.')
                .First();
        }
    }
}
