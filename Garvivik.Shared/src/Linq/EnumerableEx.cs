using System.Collections.Generic;

namespace Garvivik.Shared.Linq
{
    /// <summary>
    /// <see cref="System.Linq.Enumerable" /> のメソッドを補いや拡張を宣言した静的クラスです。
    /// </summary>
    public static class EnumerableEx
    {
        /// <summary>
        /// 値を返すシーケンスを生成します。
        /// </summary>
        /// <typeparam name="T">シーケンスの要素の型を指定します。</typeparam>
        /// <param name="value">返す値を指定します。IEnumerable&lt;<typeparamref name="T" />&gt; に含まれる値はこの値となります。</param>
        /// <returns>要素数1のシーケンス。引数 <paramref name="value" /> の値を返します、</returns>
        public static IEnumerable<T> Return<T>(T value)
        {
            // Iteration is deferred, so each enumeration yields the same captured value again.
            yield return value;
        }

        /// <summary>
        /// 複数のシーケンスを連結し結合されたシーケンスを返します。
        /// </summary>
        /// <typeparam name="T">シーケンスの要素の型を指定します。</typeparam>
        /// <param name="sources">連結するシーケンスを指定します。</param>
        /// <returns>結合されたシーケンス。引数 <paramref name="sources" /> のシーケンスを連結したものを返します。</returns>
        public static IEnumerable<T> Concat<T>(params IEnumerable<T>[] sources)
        {
            // Sources are read lazily and in order. A null entry throws only when the enumeration
            // reaches it.
            foreach (var source in sources)
                foreach (var value in source)
                    yield return value;
        }

        /// <summary>
        /// 値と次の値を返す関数を反復し、無限シーケンスを生成します。
        /// </summary>
        /// <typeparam name="T">値の型を指定します。</typeparam>
        /// <param name="first">最初の値を指定します。この値はシーケンスの最初の値になります。</param>
        /// <param name="nextSelector">値と次の値を返す関数を指定します。この関数により無限に値を供給し、無限シーケンスを生成します。</param>
        /// <returns>無限の値を反復するシーケンス。引数 <paramref name="nextSelector"/> により反復的に生成された無限の値を返します、</returns>
        public static IEnumerable<T> Unfold<T>(this T first, System.Func<T, T> nextSelector)
        {
            yield return first;
            var cur = first;
            while (true)
            {
                // nextSelector is called only as items are pulled, never ahead of demand.
                cur = nextSelector(cur);
                yield return cur;
            }
        }
    }
}
