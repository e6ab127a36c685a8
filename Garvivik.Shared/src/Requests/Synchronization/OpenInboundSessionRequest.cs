/*
 * Carries the inbound sync type and whether it is a forced sync.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class OpenInboundSessionRequest
    {
        public InboundSyncType SyncType { get; set; }
        public bool IsForceSyncRequest { get; set; }
    }
}
