/*
 * A Linkify transform filter that replaces every matched text with the one URL given to its
 * constructor, ignoring the match.
 */
using Android.Text.Util;
using Java.Util.Regex;

namespace Garvivik.Client.Droid.Views.Helpers
{
    /// <summary>
    /// 変換対象の文字列を固定値に変換する<see cref="Linkify.ITransformFilter"/>
    /// </summary>
    public class TransformToStaticUrlFilter : Java.Lang.Object, Linkify.ITransformFilter
    {
        private readonly string _url;

        public TransformToStaticUrlFilter(string url)
        {
            _url = url;
        }

        public string TransformUrl(Matcher match, string url) => _url;
    }
}
