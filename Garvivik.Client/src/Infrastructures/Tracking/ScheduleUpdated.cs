/*
 * Analytics event for a schedule update, with a fixed key and an empty metadata dictionary
 * carrying no extra fields.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    internal class ScheduleUpdated : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "schedule_updated";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();

        public ScheduleUpdated() {}
    }
}
