/*
 * Carries the id of the inbound sync session whose progress is polled.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class PollInboundSyncProgressRequest
    {
        public Guid SessionId { get; set; }
    }
}
