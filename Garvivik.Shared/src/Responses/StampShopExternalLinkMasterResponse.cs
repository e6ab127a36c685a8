namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row for one shop link of a stamp set commodity, with a link title and URL, styled by
    /// the referenced shop link template.
    /// </summary>
    public class StampShopExternalLinkMasterResponse : MasterResponseBase
    {
        public StampShopExternalLinkId StampShopExternalLinkId { get; set; }
        public StampSetCommodityId StampSetCommodityId { get; set; }
        public ShopExternalLinkTemplateId ShopExternalLinkTemplateId { get; set; }
        public string LinkTitle { get; set; }
        public string LinkUrl { get; set; }
    }
}
