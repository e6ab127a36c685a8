/*
 * Carries a sync session id, a get-everything flag and OutboundSyncOptions for querying updates.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class QueryUpdatesRequest
    {
        public Guid SessionId { get; set; }
        public bool ForceGetAll { get; set; }
        public OutboundSyncOptions Options { get; set; }
    }
}
