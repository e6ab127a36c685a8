/*
 * Analytics view event keyed "calendar_top"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class CalendarTop : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "calendar_top";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
