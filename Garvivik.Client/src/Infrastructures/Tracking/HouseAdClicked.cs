/*
 * Analytics event for a house advertisement click. The ad type string given to the constructor is
 * the only metadata value and is passed through unchanged.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    public class HouseAdClicked : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "house_advertisement_click";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object> {
                { "adType", AdType }
            };

        public string AdType { get; }

        public HouseAdClicked(string adType)
        {
            AdType = adType;
        }
    }
}
