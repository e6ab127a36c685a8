/*
 * Analytics view event keyed "note_top"; it carries an empty metadata dictionary.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class NoteTop : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "note_top";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
