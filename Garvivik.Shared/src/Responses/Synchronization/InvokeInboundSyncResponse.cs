namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Empty response body, so invoking inbound sync returns no fields.
    /// </summary>
    public class InvokeInboundSyncResponse
    {
    }
}
