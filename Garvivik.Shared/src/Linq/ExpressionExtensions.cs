using System.Linq.Expressions;

namespace Garvivik.Shared.Linq
{
    /// <summary>
    /// <see cref="Expression" /> クラスのメソッドを補いや拡張を宣言した静的クラスです。
    /// </summary>
    public static class ExpressionExtensions
    {
        /// <summary>
        /// 式木を説明するのに適した文字列を返します。
        /// </summary>
        /// <param name="expr">説明する式木。</param>
        /// <returns>式木を説明するのに適した文字列。</returns>
        public static string Describe(this Expression expr)
        {
            // Uses the expression's ToString form, which is meant for display and is not stable
            // enough to parse back.
            return expr.ToString();
        }
    }
}
