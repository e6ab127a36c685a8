/*
 * Holds a client-side copy of one external shop link from a server response. The constructor
 * copies the title, icon URL, both colors and the target URL exactly as received, so the nullable
 * strings may still be null here.
 */
using JetBrains.Annotations;
using Garvivik.Shared.Media;
using Garvivik.Shared.Responses.Commerce;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public class ShopExternalLinkItem
    {
        [CanBeNull]
        public string LinkTitle { get; }

        [CanBeNull]
        public string IconUrl { get; }

        public Color ForegroundColor { get; }

        public Color BackgroundColor { get; }

        [CanBeNull]
        public string LinkUrl { get; }

        public ShopExternalLinkItem([NotNull] ShopExternalLinkResponse response)
        {
            LinkTitle = response.LinkTitle;
            IconUrl = response.IconUrl;
            ForegroundColor = response.ForegroundColor;
            BackgroundColor = response.BackgroundColor;
            LinkUrl = response.LinkUrl;
        }
    }
}
