namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Returns a block of issued ids as one SequentialIds value.
    /// </summary>
    public class DemandIdsResponse
    {
        public SequentialIds IssuedIds { get; set; }
    }
}
