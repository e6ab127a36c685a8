/*
 * Carries only the outbound sync type, used to open an outbound session.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class OpenOutboundSessionRequest
    {
        public OutboundSyncType SyncType { get; set; }
    }
}
