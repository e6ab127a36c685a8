/*
 * Analytics view event keyed "calendar_search"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class CalendarSearch : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "calendar_search";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
