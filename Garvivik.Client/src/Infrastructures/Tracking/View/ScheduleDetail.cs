using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    /// <summary>
    /// Detail view of a schedule; the type is "Garvivik" or "External" only, with no routine
    /// suffix.
    /// </summary>
    public class ScheduleDetail : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "view_schedule_detail";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object> {
                { "type", IsGarvivikCalendar ? "Garvivik" : "External" },
            };

        public bool IsGarvivikCalendar { get; }

        public ScheduleDetail(bool isGarvivikCalendar)
        {
            IsGarvivikCalendar = isGarvivikCalendar;
        }
    }
}
