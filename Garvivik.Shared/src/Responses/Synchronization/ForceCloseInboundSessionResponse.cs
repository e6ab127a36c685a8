namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Reports the last inbound sync status of a forcibly closed session.
    /// </summary>
    public class ForceCloseInboundSessionResponse
    {
        public InboundSyncStatus LastStatus { get; set; }
    }
}
