/*
 * Analytics view event keyed "diary_top"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class DiaryTop : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "diary_top";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
