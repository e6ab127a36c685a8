/*
 * Analytics event for a created diary entry; it reports the entry's length and attachment count as
 * metadata.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    internal class DiaryCreated : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.Key => "diary_created";

        /// <summary>
        /// A new dictionary is built on every read, holding the two constructor values under fixed
        /// snake_case keys.
        /// </summary>
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object>
            {
                { "length", Length },
                { "attachment_count", AttachmentCount },
            };

        public long Length { get; }
        public long AttachmentCount { get; }

        public DiaryCreated(long length, long attachmentCount)
        {
            Length = length;
            AttachmentCount = attachmentCount;
        }
    }
}
