/*
 * Turns a banner response into one of three advertisement kinds. It chooses by the scheme of the
 * banner's link: an in-app action link, an https web page, or the empty advertisement for anything
 * missing or unrecognised.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared.Responses.Commerce;
using Mio;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public static class StampShopAdvertisement
    {
        public static EmptyStampShopAdvertisement Empty => EmptyStampShopAdvertisement.Instance;

        [NotNull]
        public static IStampShopAdvertisement CreateAdvertisement(
            [CanBeNull] GetStampShopBannerResponse response, [NotNull] DirectoryPath baseDirectory)
        {
            // A null response, or a missing image or link string, yields the shared empty
            // advertisement rather than null.
            if (response is null) return Empty;

            if (string.IsNullOrEmpty(response.BannerImageUri)) return Empty;
            if (string.IsNullOrEmpty(response.BannerHrefUri)) return Empty;

            // System.Uri requires an absolute URI here and throws on a malformed or relative
            // string; nothing in this method catches that.
            var hrefUri = new Uri(response.BannerHrefUri);

            // Uri.Scheme is lower-case, so "HTTPS" links also match. Other schemes such as "http"
            // fall through to Empty, as does an in-app link whose action cannot be parsed.
            switch (hrefUri.Scheme)
            {
                case "garvivik-inner":
                    var action = WebContentsAction.FromUri(hrefUri);
                    if (action == null) return Empty;
                    return new StampShopWebContentsActionAdvertisement(
                        action, response.BannerImageUri, baseDirectory);
                case "https":
                    return new StampShopWebPageAdvertisement(
                        hrefUri, response.BannerImageUri, baseDirectory);
            }

            return Empty;
        }
    }
}
