/*
 * Analytics event for schedule creation. The constructor stores seven facts about the new
 * schedule. The metadata getter turns the flags into readable labels and passes the lengths and
 * the attachment count through as numbers.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    internal class ScheduleCreated : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "schedule_created";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>
            {
                { "type", (IsGarvivikCalendar ? "Garvivik" : "External") + (IsRoutine ? " (routine)" : "") },
                { "is_allday", IsAllday ? "AllDay" : "Timed" },
                { "location", HasLocation ? "WithLocation" : "WithoutLocation" },
                { "attachment", (AttachmentCount > 0 ? "WithAttachment" : "WithoutAttachment") },
                { "title_length", TitleLength },
                { "comment_length", CommentLength },
                { "attachment_count", AttachmentCount },
            };

        public bool IsGarvivikCalendar { get; }

        public long TitleLength { get; }

        public bool IsAllday { get; }

        public bool HasLocation { get; }

        public long CommentLength { get; }

        public bool IsRoutine { get; }

        public long AttachmentCount { get; }

        public ScheduleCreated(
            bool isGarvivikCalendar,
            long titleLength,
            bool isAllday,
            bool hasLocation,
            long commentLength,
            bool isRoutine,
            long attachmentCount)
        {
            IsGarvivikCalendar = isGarvivikCalendar;
            TitleLength = titleLength;
            IsAllday = isAllday;
            HasLocation = hasLocation;
            CommentLength = commentLength;
            IsRoutine = isRoutine;
            AttachmentCount = attachmentCount;
        }
    }
}
