/*
 * Analytics event for note creation. It carries the title length, content length and attachment
 * count as values that are set once in the constructor.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    internal class NoteCreated : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "note_created";

        /// <summary>
        /// Metadata is rebuilt on each read and holds the three counts as raw numbers, with no
        /// bucketing and no labels.
        /// </summary>
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>
            {
                { "title_length", TitleLength },
                { "content_length", ContentLength },
                { "attachment_count", AttachmentCount },
            };

        public long TitleLength { get; }

        public long ContentLength { get; }

        public long AttachmentCount { get; }

        public NoteCreated(
            long titleLength,
            long contentLength,
            long attachmentCount)
        {
            TitleLength = titleLength;
            ContentLength = contentLength;
            AttachmentCount = attachmentCount;
        }
    }
}
