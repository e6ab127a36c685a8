/*
 * Analytics event for a to-do update, with a fixed key and an empty metadata dictionary carrying
 * no extra fields.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    internal class TaskUpdated : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "todo_updated";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();

        public TaskUpdated() {}
    }
}
