/*
 * Analytics event for a diary update, with a fixed key and an empty metadata dictionary carrying
 * no extra fields.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    internal class DiaryUpdated : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "diary_updated";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();

        public DiaryUpdated() {}
    }
}
