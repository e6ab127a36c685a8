namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row mapping a predefined content type to a URI string.
    /// </summary>
    public class PredefinedContentUriMasterResponse : MasterResponseBase
    {
        public PredefinedContentUriId PredefinedContentUriId { get; set; }
        public PredefinedContentType ContentType { get; set; }
        public string Uri { get; set; }
    }
}
