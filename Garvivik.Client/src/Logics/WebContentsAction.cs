/*
 * Turns URLs issued by web content into typed actions the client app can handle, choosing the
 * action by the URL's host. Most actions carry no data. The shop actions take a numeric id from
 * the last path segment, the page actions expose a fixed resource URL, and the in-app web action
 * rebuilds an https address from the URL's path. Unknown hosts, and shop URLs whose last segment
 * is not an integer, yield null, so callers must check for it.
 */
using System;
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Logics
{
    /// <summary>
    /// Web Contents が発行する組込みの URL をクライアントアプリでハンドリングする為に使用します。
    /// </summary>
    public class WebContentsAction
    {
        public static WebContentsAction FromUri(Uri uri)
        {
            // Only the host selects the action; the scheme is not checked.
            switch (uri.Host)
            {
                case "stamp": return StampShopDetail.Parse(uri);
                case "theme": return ThemeShopDetail.Parse(uri);
                case "plan": return new PlanGuidance();
                case "write-review": return new WriteReview();
                case "terms": return new Terms();
                case "privacy": return new PrivacyPolicy();
                case "notation": return new Notation();
                case "web": return InAppWeb.CreateInstance(uri);
                case "close": return new DismissViewController();
                case "enable-smartpass": return new EnableSmartPass();
                case "smartpass-not-member": return new SmartPassNotMember();
                case "smartpass-auth-error": return new SmartPassAuthError();
                default: return null;
            }
        }

        // Subtypes

        public abstract class WebPageWebContentsAction : WebContentsAction
        {
            /// <summary>
            /// Actions pointing at a fixed resource URL, unlike InAppWebContentsAction, whose
            /// address comes from the incoming URL.
            /// </summary>
            public abstract string Url { get; }
        }

        public abstract class InAppWebContentsAction : WebContentsAction
        {
            public abstract string Url { get; }
        }

        // Actions

        public class StampShopDetail : WebContentsAction
        {
            public StampShopDetail(StampSetCommodityId commodityId)
            {
                CommodityId = commodityId;
            }

            public StampSetCommodityId CommodityId { get; }

            public static StampShopDetail Parse(Uri uri)
            {
                // The last path segment must parse as an integer; with a trailing slash it ends in
                // '/', parsing fails, and null is returned.
                if (!int.TryParse(uri.Segments.Last(), out var commodityIdValue))
                    return null;

                return new StampShopDetail(new StampSetCommodityId(commodityIdValue));
            }
        }

        public class ThemeShopDetail : WebContentsAction
        {
            public ThemeShopDetail(ThemeCommodityId commodityId)
            {
                CommodityId = commodityId;
            }

            public ThemeCommodityId CommodityId { get; }

            public static ThemeShopDetail Parse(Uri uri)
            {
                // For example, host theme with path /detail/12 gives the last segment 12 and a
                // ThemeShopDetail with id 12.
                if (!int.TryParse(uri.Segments.Last(), out var commodityIdValue))
                    return null;

                return new ThemeShopDetail(new ThemeCommodityId(commodityIdValue));
            }
        }

        public class PlanGuidance : WebContentsAction
        {
        }

        public class WriteReview : WebContentsAction
        {
        }

        public class Terms : WebPageWebContentsAction
        {
            public override string Url => GarvivikResources.TermsUrl;
        }

        public class PrivacyPolicy : WebPageWebContentsAction
        {
            public override string Url =>GarvivikResources.PrivacyPolicyUrl;
        }

        public class Notation : WebPageWebContentsAction
        {
            public override string Url => GarvivikResources.NotationUrl;
        }

        public class InAppWeb : InAppWebContentsAction
        {
            public override string Url { get; }

            private InAppWeb(string url)
            {
                Url = url;
            }

            public static InAppWeb CreateInstance(Uri uri)
            {
                return new InAppWeb("https:/" + uri.LocalPath);
            }
        }

        public class DismissViewController : WebContentsAction
        {
        }

        public class EnableSmartPass : WebContentsAction
        {
        }

        public class SmartPassNotMember : WebContentsAction
        {
        }

        public class SmartPassAuthError : WebContentsAction
        {
        }
    }
}
