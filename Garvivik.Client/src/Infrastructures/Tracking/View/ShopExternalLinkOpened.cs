/*
 * Analytics event for opening an external shop link. It records the shop type, the numeric item id
 * and the URL as metadata. Key is public, so it can be read without casting to the interface.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class ShopExternalLinkOpened : IAnalyticsTrackEvent
    {
        public string Key => "shop_external_link_opened";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object> {
                { "shop_type", ShopType },
                { "item_id", ItemId },
                { "url", Url },
            };

        public string ShopType { get; }
        public int ItemId { get; }
        public string Url { get; }

        public ShopExternalLinkOpened(string shopType, int itemId, string url)
        {
            ShopType = shopType;
            ItemId = itemId;
            Url = url;
        }
    }
}
