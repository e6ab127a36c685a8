namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row for one shop link of a theme commodity, with a link title and URL, styled by the
    /// referenced shop link template.
    /// </summary>
    public class ThemeShopExternalLinkMasterResponse : MasterResponseBase
    {
        public ThemeShopExternalLinkId ThemeShopExternalLinkId { get; set; }
        public ThemeCommodityId ThemeCommodityId { get; set; }
        public ShopExternalLinkTemplateId ShopExternalLinkTemplateId { get; set; }
        public string LinkTitle { get; set; }
        public string LinkUrl { get; set; }
    }
}
