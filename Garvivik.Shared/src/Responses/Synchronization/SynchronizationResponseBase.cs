namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Client-side created and updated times carried by each derived sync record, plus a nullable
    /// deleted time.
    /// </summary>
    public abstract class SynchronizationResponseBase
    {
        public JstClientDateTime ClientCreatedAt { get; set; }
        public JstClientDateTime ClientUpdatedAt { get; set; }
        public JstClientDateTime? ClientDeletedAt { get; set; }
    }
}
