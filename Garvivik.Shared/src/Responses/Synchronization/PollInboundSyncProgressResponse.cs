/*
 * Poll result for an inbound sync: its status, whether the session has closed, and a set of
 * rejected object ids.
 */
using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class PollInboundSyncProgressResponse
    {
        public InboundSyncStatus Status { get; set; }
        public bool HasSessionClosed { get; set; }

        public UserDataObjectIdSet RejectedObjectIds { get; set; }
    }
}
