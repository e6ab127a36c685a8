/*
 * Carries a sync session id and how many ids are required.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class DemandIdsRequest
    {
        public Guid SessionId { get; set; }
        public int RequiredIdCount { get; set; }
    }
}
