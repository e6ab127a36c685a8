/*
 * Analytics view event keyed "settings_monthly_calendar_type"; it carries an empty metadata
 * dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class SettingsMonthlyCalendarType : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "settings_monthly_calendar_type";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
