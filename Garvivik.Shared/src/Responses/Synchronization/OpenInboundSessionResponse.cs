using System;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Returns the Guid that identifies the opened inbound session.
    /// </summary>
    public class OpenInboundSessionResponse
    {
        public Guid SessionId { get; set; }
    }
}
