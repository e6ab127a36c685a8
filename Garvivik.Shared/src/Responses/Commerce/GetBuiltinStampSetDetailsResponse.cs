namespace Garvivik.Shared.Responses.Commerce
{
    /// <summary>
    /// Full detail for one built-in stamp set, with every stamp id in it.
    /// </summary>
    public class GetBuiltinStampSetDetailsResponse
    {
        public StampSetId StampSetId { get; set; }
        public StampId[] StampIds { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DescriptionImageUri { get; set; }
        public string DescriptionPageUri { get; set; }
        public string Copyright { get; set; }
    }
}
