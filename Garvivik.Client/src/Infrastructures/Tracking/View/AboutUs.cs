/*
 * Analytics view event keyed "about_us"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class AboutUs : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "about_us";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
