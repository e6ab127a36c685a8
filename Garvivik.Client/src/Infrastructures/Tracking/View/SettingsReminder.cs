/*
 * Analytics view event keyed "settings_reminder"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class SettingsReminder : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "settings_reminder";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
