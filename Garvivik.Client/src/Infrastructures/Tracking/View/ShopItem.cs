/*
 * Analytics event for viewing one shop item under the view_item key. The string item id is its
 * only metadata entry.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class ShopItem : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "view_item";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object> {
                { "item_id", ItemId },
            };

        public string ItemId { get; }

        public ShopItem(string itemId)
        {
            ItemId = itemId;
        }
    }
}
