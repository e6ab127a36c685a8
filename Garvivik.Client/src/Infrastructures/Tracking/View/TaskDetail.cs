/*
 * Analytics view event keyed "view_task_detail"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class TaskDetail : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "view_task_detail";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
