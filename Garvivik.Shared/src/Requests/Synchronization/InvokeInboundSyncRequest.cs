/*
 * Carries an inbound session id and the client's current JST time.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class InvokeInboundSyncRequest
    {
        public Guid SessionId { get; set; }

        public JstClientDateTime ClientJstNow { get; set; }
    }
}
