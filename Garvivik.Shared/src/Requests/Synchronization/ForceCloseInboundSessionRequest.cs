/*
 * Carries the id of the inbound sync session to force-close.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ForceCloseInboundSessionRequest
    {
        public Guid SessionId { get; set; }
    }
}
