namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Returns an integer count of response packs for the queried updates.
    /// </summary>
    public class QueryUpdatesResponse
    {
        public int PackCount { get; set; }
    }
}
