/*
 * Analytics event for a note update, with a fixed key and an empty metadata dictionary carrying no
 * extra fields.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    internal class NoteUpdated : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "note_updated";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();

        public NoteUpdated() {}
    }
}
