using System;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Returns the Guid that identifies the opened outbound session.
    /// </summary>
    public class OpenOutboundSessionResponse
    {
        public Guid SessionId { get; set; }
    }
}
