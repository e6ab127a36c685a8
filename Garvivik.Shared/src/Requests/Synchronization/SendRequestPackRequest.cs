/*
 * Carries one request pack for a sync session, with its position and the pack content as raw
 * bytes.
 */
using System;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class SendRequestPackRequest
    {
        public Guid SessionId { get; set; }
        public int Position { get; set; }

        /// <summary>
        /// パフォーマンス改善のためなどの理由でByte[]で渡すが、本来は別JsonのStringが入る。
        /// </summary>
        public byte[] Data { get; set; }
    }
}
