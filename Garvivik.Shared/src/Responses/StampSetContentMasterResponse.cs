namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Join row placing one stamp, by StampId, into one stamp set, by StampSetId.
    /// </summary>
    public class StampSetContentMasterResponse : MasterResponseBase
    {
        public StampSetContentId StampSetContentId { get; set; }
        public StampSetId StampSetId { get; set; }
        public StampId StampId { get; set; }
    }
}
