/*
 * Analytics event for shown appeal content. It records the content type and the response, with
 * Accepted mapped to "accept" or "decline". Key is a public property here rather than an explicit
 * interface member.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class AppealContentAppeared : IAnalyticsTrackEvent
    {
        public string Key => "appeal_content_appeared";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object> {
                { "content_type", ContentType },
                { "response", Accepted ? "accept" : "decline" },
            };

        public string ContentType { get; }
        public bool Accepted { get; }

        public AppealContentAppeared(string contentType, bool accepted)
        {
            ContentType = contentType;
            Accepted = accepted;
        }
    }
}
