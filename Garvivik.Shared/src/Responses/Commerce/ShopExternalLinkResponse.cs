/*
 * Describes one external link button for a shop item, as used in both commodity detail responses.
 * The JetBrains UsedImplicitly attribute tells code analysis not to flag it as unused.
 */
using JetBrains.Annotations;
using Garvivik.Shared.Media;
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    /// <summary>
    /// 関連商品情報
    /// </summary>
    [UsedImplicitly]
    public class ShopExternalLinkResponse {
        public string LinkTitle { get; set; } // ボタンのテキスト
        public string IconUrl { get; set; } // 画像URL。ボタンの左側に置く(表示上で冗長な情報も入ることが予期される)
        public Color ForegroundColor { get; set; } // テキストをこの色にしてほしい
        public Color BackgroundColor { get; set; } // 背景をこの色にしてほしい
        public string LinkUrl { get; set; } // ボタンを押したときの飛び先
    }
}
