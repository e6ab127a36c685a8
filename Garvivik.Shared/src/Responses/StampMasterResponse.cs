namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row for a stamp with an integer asset version.
    /// </summary>
    public class StampMasterResponse : MasterResponseBase
    {
        public StampId StampId { get; set; }
        public int AssetVersion { get; set; }
    }
}
