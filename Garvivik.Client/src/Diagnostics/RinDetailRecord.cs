/*
 * Plain data holders for one recorded request: its identity and parent link, the request target
 * and response status, timing, any exception, and a tree of timeline events.
 */
using System;

namespace Garvivik.Client.Diagnostics
{
    public class RinDetailRecord
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public bool IsCompleted { get; set; }

        public string Method { get; set; }
        public bool IsHttps { get; set; }
        public string Host { get; set; }
        public string Path { get; set; }
        public string QueryString { get; set; }
        public int ResponseStatusCode { get; set; }
        public string RemoteIpAddress { get; set; }

        public DateTimeOffset RequestReceivedAt { get; set; }
        public DateTimeOffset TransferringCompletedAt { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// The root of this request's timeline tree. Nothing here sets it, so it stays null until a
        /// caller assigns it.
        /// </summary>
        public RinTimelineData Timeline { get; set; }
    }

    public class RinTimelineData
    {
        public string EventType { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public long Duration { get; set; }

        public string Category { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// Child entries have the same shape as their parent, so timeline data nests into a tree of
        /// any depth.
        /// </summary>
        public RinTimelineData[] Children { get; set; }
    }
}
