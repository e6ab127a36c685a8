using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    internal class TaskCreated : IAnalyticsTrackEvent
    {
        /// <summary>
        /// Kept from the constructor but never written into the metadata, so routine and one-off
        /// tasks report alike.
        /// </summary>
        private readonly bool _isRoutine;

        string IAnalyticsTrackEvent.Key => "todo_created";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>
            {
                { "due_date", HasDueDate ? "Due" : "WithoutDue" },
                { "location", HasLocation ? "WithLocation" : "WithoutLocation" },
                { "attachment", (AttachmentCount > 0 ? "WithAttachment" : "WithoutAttachment") },
                { "title_length", TitleLength },
                { "comment_length", CommentLength },
                { "attachment_count", AttachmentCount },
            };

        public long TitleLength { get; }

        public bool HasDueDate { get; }

        public bool HasLocation { get; }

        public long CommentLength { get; }

        public long AttachmentCount { get; }

        public TaskCreated(
            long titleLength,
            bool hasDueDate,
            bool hasLocation,
            long commentLength,
            bool isRoutine,
            long attachmentCount)
        {
            TitleLength = titleLength;
            HasDueDate = hasDueDate;
            HasLocation = hasLocation;
            CommentLength = commentLength;
            _isRoutine = isRoutine;
            AttachmentCount = attachmentCount;
        }
    }
}
