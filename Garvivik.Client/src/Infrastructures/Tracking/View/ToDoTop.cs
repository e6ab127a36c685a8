using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    /// <summary>
    /// Screen view of the to-do top page; carries no metadata.
    /// </summary>
    public class ToDoTop : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "todo_top";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>();
    }
}
