/*
 * Carries a session id and the position of the response pack wanted.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ReceiveResponsePackRequest
    {
        public Guid SessionId { get; set; }
        public int Position { get; set; }
    }
}
