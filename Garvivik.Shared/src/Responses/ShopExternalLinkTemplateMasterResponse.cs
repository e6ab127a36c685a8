/*
 * Master row for a shop link template with a title, an icon URL, and Media foreground and
 * background colors; stamp and theme shop links reference it by id.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses
{
    public class ShopExternalLinkTemplateMasterResponse : MasterResponseBase
    {
        public ShopExternalLinkTemplateId ShopExternalLinkTemplateId { get; set; }
        public string TemplateTitle { get; set; }
        public string IconUrl { get; set; }
        public Color ForegroundColor { get; set; }
        public Color BackgroundColor { get; set; }
    }
}
