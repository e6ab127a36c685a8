/*
 * Identifies the theme commodity by its SKU id instead of its commodity id.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    public class GetThemeCommodityDetailsBySKURequest
    {
        /// <summary>
        /// テーマ商品SKUID
        /// </summary>
        public ThemeCommoditySKUId ThemeCommoditySKUId { get; set; }
    }
}
