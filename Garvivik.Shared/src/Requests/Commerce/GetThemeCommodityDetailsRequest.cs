/*
 * Identifies the theme commodity by its commodity id, not by its SKU id.
 */
namespace Garvivik.Shared.Requests.Commerce
{
    public class GetThemeCommodityDetailsRequest
    {
        /// <summary>
        /// テーマ販売商品ID
        /// </summary>
        public ThemeCommodityId ThemeCommodityId { get; set; }
    }
}
