/*
 * Analytics view event keyed "misc_top"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class MiscellaneousTop : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "misc_top";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
