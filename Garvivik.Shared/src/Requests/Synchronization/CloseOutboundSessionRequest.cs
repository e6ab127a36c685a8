/*
 * Closes an outbound sync session by id and reports whether the client succeeded.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class CloseOutboundSessionRequest
    {
        public Guid SessionId { get; set; }
        public bool IsClientSucceeded { get; set; }
    }
}
