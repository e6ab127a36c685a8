/*
 * Resolves a predefined content type to a URI taken from master data. Values that begin with a
 * known prefix tag are rebased onto the static assets endpoint or the API endpoint. Any other
 * value, including null or empty, is returned unchanged.
 */
using System.Collections.Generic;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

namespace Garvivik.Client.Logics.Procedures.Common
{
    public class PredefinedContent : ProcedureBase
    {
        public string GetContentUriOrNull(PredefinedContentType type)
        {
            // A type with no master entry yields null, which Evaluate passes through.
            return Evaluate(GarvivikApplication.Current.Repositories.Master.PredefinedContentUrisByType.Value.GetValueOrDefault(type)?.Uri);
        }

        static string Evaluate(string masterValue)
        {
            if (string.IsNullOrEmpty(masterValue))
            {
                return masterValue;
            }

            if (masterValue.StartsWith("[PublicStaticContents]"))
            {
                var content = masterValue.Substring("[PublicStaticContents]".Length);
                // The tag is removed and the rest is joined to the endpoint. For example,
                // "[Api]/help" with endpoint "E" becomes "E/help".
                return CombineUri(GarvivikApplication.Current.StaticAssetsEndpoint, content);
            }
            else if (masterValue.StartsWith("[Api]"))
            {
                var content = masterValue.Substring("[Api]".Length);
                return CombineUri(GarvivikApplication.Current.ApiEndpoint, content);
            }
            else
            {
                // not handled
                return masterValue;
            }
        }

        /// <summary>
        /// Joins the two parts with exactly one slash: "E/" with "/x" and "E" with "x" both give
        /// "E/x". Only a single leading slash is stripped from content.
        /// </summary>
        internal static string CombineUri(string endpoint, string content)
        {
            if (content.StartsWith("/"))
            {
                content = content.Substring("/".Length);
            }
            if (!endpoint.EndsWith("/"))
            {
                return endpoint + "/" + content;
            }
            else
            {
                return endpoint + content;
            }
        }
    }
}
