/*
 * Analytics event for placing a stamp. Its single metadata entry is the raw value taken out of the
 * stamp identifier through StampId.UnsafeGetValue.
 */
using System.Collections.Generic;
using Garvivik.Shared;

namespace Garvivik.Client.Infrastructures.Tracking
{
    public class StampPlaced : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "stamp_placed";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>
            {
                { "stamp_id", StampId.UnsafeGetValue(StampId) },
            };

        public StampId StampId { get; }

        public StampPlaced(StampId stampId)
        {
            StampId = stampId;
        }
    }
}
