namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Wraps the updated records of one synchronized type, which must derive from
    /// SynchronizationResponseBase.
    /// </summary>
    public class StandardMultiRecordResponse<T>
        where T : SynchronizationResponseBase
    {
        public T[] Updated { get; set; }
    }
}
