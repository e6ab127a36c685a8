/*
 * Analytics view event keyed "settings_head_day_of_week"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class SettingsHeadDayOfWeek : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "settings_head_day_of_week";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
