using JetBrains.Annotations;

namespace Garvivik.Shared
{
    /// <summary>
    /// <see cref="string"/>の拡張メソッドですわ。
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 単文構造に変換しますわ。つまり、改行を無効化しますの。
        /// </summary>
        /// <param name="value">バリュー。</param>
        public static string Singlize(this string value)
        {
            // Null and empty input are returned as they are, so the method never throws on them.
            if (string.IsNullOrEmpty(value)) { return value; }

            // Removes both characters separately, so CRLF, a lone CR and a lone LF all disappear.
            return value.Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// 指定された長さでサブストリングですのですわ。
        /// </summary>
        /// <exception cref="System.ArgumentNullException"><paramref name="value"/>がnull。</exception>
        /// <param name="value">バリュー。</param>
        /// <param name="length">長さですわ。</param>
        /// <returns>サブストリングのインスタンス。必要に応じて末尾が切り捨てられますわ。</returns>
        public static string SafeSubstring([NotNull] this string value, int length)
        {
            // A length at or beyond the string's length returns the same instance. A negative
            // length still reaches Substring and throws there.
            if (length >= value.Length) { return value; }
            return value.Substring(0, length);
        }
    }
}
