namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row for a stamp set with an integer asset version.
    /// </summary>
    public class StampSetMasterResponse : MasterResponseBase
    {
        public StampSetId StampSetId { get; set; }
        public int AssetVersion { get; set; }
    }
}
