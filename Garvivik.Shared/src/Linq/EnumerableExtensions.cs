using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Garvivik.Shared.Linq
{
    /// <summary>
    /// <see cref="System.Linq.Enumerable" /> のメソッドを補いや拡張を宣言した静的クラスです。
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// オブジェクト シーケンスに指定された値を連結します。
        /// </summary>
        /// <typeparam name="T">シーケンスの要素の型。</typeparam>
        /// <param name="source">オブジェクトの基本となる一連の値。</param>
        /// <param name="values">シーケンスに連結する値。</param>
        /// <returns>最初のシーケンスと2番目のシーケンスの要素を含む <see cref="IEnumerable{T}" /> パラメーター。</returns>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, params T[] values)
        {
            // AsEnumerable makes the call bind to Enumerable.Concat instead of recursing into this
            // params overload.
            return source.Concat(values.AsEnumerable());
        }

        /// <summary>
        /// このシーケンスの先頭に、指定された値を含むシーケンスを返します。
        /// </summary>
        /// <typeparam name="T">シーケンスの要素の型。</typeparam>
        /// <param name="source">値を先頭に結合するシーケンス。</param>
        /// <param name="values">シーケンスの先頭に挿入する値のシーケンス。</param>
        /// <returns>最初のシーケンスの要素の前に、2番目のシーケンスの要素を挿入して作成される新しいシーケンス。</returns>
        public static IEnumerable<T> StartWith<T>(this IEnumerable<T> source, params T[] values)
        {
            // The argument order is swapped, so the values come before the source.
            return values.Concat(source);
        }

        /// <summary>
        /// シーケンスが空であるかどうかに基づいて値を返します。
        /// </summary>
        /// <typeparam name="T">シーケンスの要素の型。</typeparam>
        /// <param name="source">空であるかどうかを示す値を返すシーケンス。</param>
        /// <returns>ソース シーケンスが空の場合は true。それ以外の場合は false。</returns>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        /// <summary>
        /// オブジェクトのシーケンスの要素を連結し、各文字の間に指定される区切り文字を挿入します。
        /// </summary>
        /// <typeparam name="T">シーケンスの要素の型。</typeparam>
        /// <param name="source">区切り文字の間に挿入する文字列を含むオブジェクトのシーケンス。</param>
        /// <param name="separator"><paramref name="source" /> の各要素の間に挿入する文字列。</param>
        /// <returns><paramref name="source" /> の要素が <paramref name="separator" /> で区切られている文字列。</returns>
        public static string JoinString<T>(this IEnumerable<T> source, string separator)
        {
            return string.Join(separator, source);
        }

        /// <summary>
        /// シーケンスの要素を子要素含め再帰的に反復処理して、列挙します。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型を指定します。</typeparam>
        /// <param name="source">ソースシーケンスを指定します。</param>
        /// <param name="childrenSelector">子要素を選択する関数を指定します。</param>
        /// <returns>再帰的な列挙子を返します。</returns>
        public static IEnumerable<TSource> TraverseDepthFirst<TSource>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TSource>> childrenSelector)
        {
            foreach (var item in source)
            {
                yield return item;
                // Recursion goes one nested iterator deep per level. The children selector must
                // return a non-null, possibly empty, sequence for leaves. A cyclic graph never
                // terminates.
                foreach (var child in TraverseDepthFirst(childrenSelector(item), childrenSelector))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// シーケンス内の指定されたキーリストに従い、個別要素方法を表す列挙値を返します。
        /// 重複する要素については最初の要素のみを返します。
        /// </summary>
        /// <typeparam name="T">シーケンスの要素の型。</typeparam>
        /// <typeparam name="TKey">キーの型。</typeparam>
        /// <param name="source">個別の要素を返すシーケンス。</param>
        /// <param name="keySelector">キー比較のキーを抽出する関数。</param>
        /// <returns><paramref name="keySelector" /> により得られたキーの比較により重複以降の要素を除去した列挙値。</returns>
        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            // Lazy. The first item wins for each key, and later items with an equal key are
            // skipped under default key equality.
            var hashset = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (hashset.Add(keySelector(item)))
                    yield return item;
            }
        }

        /// <summary>
        /// Void でない参照型であるシーケンスの要素から null 値を持たない要素を返します。
        /// </summary>
        /// <typeparam name="T">シーケンスの Void でない参照型要素の型。</typeparam>
        /// <param name="source">取得するシーケンス。</param>
        /// <returns><paramref name="source" /> から null 値を持たない要素を含むシーケンス。</returns>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(x => x != null);
        }

        /// <summary>
        /// Void でない値型である null 可能型のシーケンスから null 値を持たない要素を返します。
        /// </summary>
        /// <typeparam name="T">シーケンスの Void でない値型の型。</typeparam>
        /// <param name="source">取得するシーケンス。</param>
        /// <returns><paramref name="source" /> から null 値を持たない要素を含むシーケンス。</returns>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T?> source) where T : struct
        {
            return source.Where(x => x.HasValue).Select(x => x.Value);
        }

        /// <summary>
        /// 双方のシーケンスの要素が同じ集合であるか調べます。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型を指定します。</typeparam>
        /// <param name="source">集合演算を行うシーケンスを指定します。</param>
        /// <param name="destination"><paramref name="source" /> と集合演算を行うシーケンスを指定します。</param>
        /// <returns>双方のシーケンスの要素が同じ集合であるとき true、それ以外は false を返します。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="source" /> または <paramref name="destination" /> が null の場合。</exception>
        public static bool IsSameSet<TSource>(this IEnumerable<TSource> source, IEnumerable<TSource> destination)
        {
            return source.IsSameSet(destination, EqualityComparer<TSource>.Default);
        }

        /// <summary>
        /// 双方のシーケンスの要素が同じ集合であるか調べます。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型を指定します。</typeparam>
        /// <param name="source">集合演算を行うシーケンスを指定します。</param>
        /// <param name="destination"><paramref name="source" /> と集合演算を行うシーケンスを指定します。</param>
        /// <param name="comparer">要素の比較に使用する <see cref="IEqualityComparer{TSource}"/> を指定します。</param>
        /// <returns>双方のシーケンスの要素が同じ集合であるとき true、それ以外は false を返します。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="source" /> または <paramref name="destination" /> が null の場合。</exception>
        public static bool IsSameSet<TSource>(this IEnumerable<TSource> source, IEnumerable<TSource> destination, IEqualityComparer<TSource> comparer)
        {
            // Duplicates are collapsed, so {1,1,2} and {1,2} count as the same set. Order is
            // ignored.
            var sourceSet = new HashSet<TSource>(source, comparer);
            var destinationSet = new HashSet<TSource>(destination, comparer);

            // With equal counts, checking one direction for containment is enough to prove
            // equality.
            if (sourceSet.Count != destinationSet.Count)
                return false;

            foreach (var x in destinationSet)
                if (!sourceSet.Contains(x))
                    return false;

            return true;
        }

        /// <summary>
        /// シーケンスから指定した値等しい最初の位置を検索します。
        /// </summary>
        /// <typeparam name="TItem">要素の型。</typeparam>
        /// <typeparam name="TValue">値の型。</typeparam>
        /// <param name="source">検索を行う シーケンス。</param>
        /// <param name="value">検索する値。</param>
        /// <param name="match">指定された条件が true かどうかを判断するメソッドを表す関数。</param>
        /// <returns><paramref name="match" /> が true となった要素の最初の位置のインデックス。true となった要素が見つからない場合は –1。</returns>
        public static int IndexOf<TItem, TValue>(this IEnumerable<TItem> source, TValue value, Func<TItem, TValue, bool> match)
        {
            // The index counts enumerated items from 0. The value is passed to match unchanged for
            // every item.
            var index = 0;
            foreach (var item in source)
            {
                if (match(item, value))
                    return index;
                index++;
            }

            return -1;
        }

        /// <summary>
        /// シーケンスの最初の要素を返します。検出されなかった場合は <see langword="null" /> を返します。
        /// </summary>
        /// <typeparam name="T">シーケンスの要素の型。</typeparam>
        /// <param name="source"> 最初の要素を返す <see cref="IEnumerable{T}" />。</param>
        /// <returns>最初の要素が見つからなかった場合は、<see langword="null" /> 値を含む、<paramref name="source" /> のおよびその値。</returns>
        public static T? FirstOrNull<T> (this IEnumerable<T> source) where T : struct
        {
            // Returns on the first element without enumerating the rest. An empty source gives
            // null, never default(T).
            foreach (var x in source)
            {
                return x;
            }

            return null;
        }

        /// <summary>
        /// シーケンスの最初の要素を返します。検出されなかった場合は <see langword="null" /> を返します。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型。</typeparam>
        /// <typeparam name="TResult">セレクタの結果の型。</typeparam>
        /// <param name="source">先頭の要素を返す<see cref="IEnumerable{T}" /> を指定します。</param>
        /// <param name="selector">各要素の結果を射影する関数。</param>
        /// <returns>最初の要素が見つからなかった場合は、<see langword="null" /> 値を含む、<paramref name="source" /> のおよびその値。</returns>
        public static TResult? FirstOrNull<TSource, TResult> (this IEnumerable<TSource> source, Func<TSource, TResult> selector) where TResult : struct
        {
            foreach (var x in source)
            {
                return selector(x);
            }

            return null;
        }

        /// <summary>
        /// 注文したキーのシーケンスから要素を選択し、<see cref="SortedList{TKey, TElement}" /> に格納します。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型を指定します。</typeparam>
        /// <typeparam name="TKey">キーのの型を指定します。</typeparam>
        /// <param name="source">キーを作成する要素のシーケンスを指定します。</param>
        /// <param name="keySelector">各要素からキーを抽出する関数を指定します。</param>
        /// <param name="comparer">キーの比較に使用する <see cref="IComparer{TKey}" /> を指定します。</param>
        /// <returns>シーケンスを含む <paramref name="source" /> は、要素を含む。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="source" /> または <paramref name="keySelector" /> が null の場合。</exception>
        /// <exception cref="ArgumentException"><paramref name="source" /> のキーが重複する場合。</exception>
        public static SortedList<TKey, TSource> ToSortedList<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey>? comparer = null)
        {
            // Capacity is only a hint. A lazy source starts at 0 and grows as needed. The source
            // is enumerated once.
            var capacity = (source as ICollection<TSource>)?.Count ?? (source as IReadOnlyCollection<TSource>)?.Count ?? 0;

            var keys = new List<TKey>(capacity);
            var values = new List<TSource>(capacity);

            foreach (var x in source)
            {
                keys.Add(keySelector(x));
                values.Add(x);
            }

            // The initializer presents the parallel key and value lists as an IDictionary, so
            // SortedList can copy and sort them in one pass. Duplicate keys throw
            // ArgumentException.
            return new SortedList<TKey, TSource>(new SortedListInitializer<TKey, TSource>(keys, values), comparer);
        }

        /// <summary>
        /// 注文したキーのシーケンスから要素を選択し、<see cref="SortedList{TKey, TElement}" /> に格納します。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型を指定します。</typeparam>
        /// <typeparam name="TKey">キーのの型を指定します。</typeparam>
        /// <typeparam name="TElement">リストに格納する要素の型を指定します。</typeparam>
        /// <param name="source">キーを作成する要素のシーケンスを指定します。</param>
        /// <param name="keySelector">各要素からキーを抽出する関数を指定します。</param>
        /// <param name="elementSelector">各要素から要素を抽出する関数を指定します。</param>
        /// <param name="comparer">キーの比較に使用する <see cref="IComparer{TKey}" /> を指定します。</param>
        /// <returns>シーケンスを含む <paramref name="source" /> は、要素を含む。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="source" /> または <paramref name="keySelector" /> が null の場合。</exception>
        /// <exception cref="ArgumentException"><paramref name="source" /> のキーが重複する場合。</exception>
        public static SortedList<TKey, TElement> ToSortedList<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IComparer<TKey>? comparer = null)
        {
            // Same single-pass approach as the overload above, with a projected element instead of
            // the source item.
            var capacity = (source as ICollection<TSource>)?.Count ?? (source as IReadOnlyCollection<TSource>)?.Count ?? 0;

            var keys = new List<TKey>(capacity);
            var values = new List<TElement>(capacity);

            foreach (var x in source)
            {
                keys.Add(keySelector(x));
                values.Add(elementSelector(x));
            }

            return new SortedList<TKey, TElement>(new SortedListInitializer<TKey, TElement>(keys, values), comparer);
        }

        /// <summary>
        /// ソートされたディクショナリ オブジェクト内の各キーと値を格納します。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型を指定します。</typeparam>
        /// <typeparam name="TKey">キーのの型を指定します。</typeparam>
        /// <typeparam name="TElement">ディクショナリ値の格納する要素の型を指定します。</typeparam>
        /// <param name="source">キーを作成する要素のシーケンスを指定します。</param>
        /// <param name="keySelector">各要素からキーを抽出する関数を指定します。</param>
        /// <param name="elementSelector">各要素から要素を抽出する関数を指定します。</param>
        /// <param name="comparer">キーの比較に使用する <see cref="IComparer{TKey}" /> を指定します。</param>
        /// <returns>シーケンスを含む <paramref name="source" /> は、要素を含む。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="source" /> または <paramref name="keySelector" /> が null の場合。</exception>
        /// <exception cref="ArgumentException"><paramref name="source" /> のキーが重複する場合。</exception>
        public static SortedDictionary<TKey, TElement> ToSortedDictionary<TSource, TKey, TElement> (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IComparer<TKey>? comparer = null)
        {
            // A duplicate key throws ArgumentException from Add. A null comparer means the default
            // ordering.
            var dict = new SortedDictionary<TKey, TElement>(comparer);
            foreach (var item in source)
            {
                dict.Add(keySelector(item), elementSelector(item));
            }

            return dict;
        }

        /// <summary>
        /// 注文したキーのシーケンスから要素を選択し、重複したキーの処理方法や格納する要素を選択しながら <see cref="Dictionary{TValue, TElement}" /> に格納します。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型を指定します。</typeparam>
        /// <typeparam name="TKey">キーのの型を指定します。</typeparam>
        /// <param name="source">キーを作成する要素のシーケンスを指定します。</param>
        /// <param name="keySelector">各要素からキーを抽出する関数を指定します。</param>
        /// <param name="comparer">キーの比較に使用する <see cref="IEqualityComparer{TKey}" /> を指定します。</param>
        /// <param name="mode">シーケンスの要素のキーが重複している場合にどの要素を採用するか指定します。</param>
        /// <returns>シーケンスを含む <paramref name="source" /> は、要素を含む。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="source" /> または <paramref name="keySelector" /> が null の場合。</exception>
        /// <exception cref="ArgumentException"><paramref name="mode"/> に未定義の値を指定した場合。</exception>
        public static Dictionary<TKey, TSource> ToDistinctedDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey>? comparer = null, DistinctMode mode = DistinctMode.TakeFirst)
        {
            var dict = new Dictionary<TKey, TSource>(comparer);
            switch (mode)
            {
                case DistinctMode.TakeFirst:
                    foreach (var x in source)
                    {
                        var key = keySelector(x);
                        // TakeFirst keeps the first item for each key and ignores later
                        // duplicates.
                        if (!dict.ContainsKey(key))
                            dict.Add(key, x);
                    }

                    break;

                case DistinctMode.TakeLast:
                    foreach (var x in source)
                    {
                        // The indexer overwrites, so the last item for each key remains.
                        dict[keySelector(x)] = x;
                    }

                    break;

                default:
                    // An undefined mode throws even when the source is empty, because the check
                    // runs before any enumeration.
                    throw new ArgumentException(nameof(mode));
            }

            return dict;
        }

        /// <summary>
        /// 注文したキーのシーケンスから要素を選択し、重複したキーの処理方法や格納する要素を選択しながら <see cref="Dictionary{TValue, TElement}" /> に格納します。
        /// </summary>
        /// <typeparam name="TSource">シーケンスの要素の型を指定します。</typeparam>
        /// <typeparam name="TKey">キーのの型を指定します。</typeparam>
        /// <typeparam name="TElement">ディクショナリに格納する要素の型を指定します。</typeparam>
        /// <param name="source">キーを作成する要素のシーケンスを指定します。</param>
        /// <param name="keySelector">各要素からキーを抽出する関数を指定します。</param>
        /// <param name="elementSelector">各要素から要素を抽出する関数を指定します。</param>
        /// <param name="comparer">キーの比較に使用する <see cref="IEqualityComparer{TKey}" /> を指定します。</param>
        /// <param name="mode">シーケンスの要素のキーが重複している場合にどの要素を採用するか指定します。</param>
        /// <returns>シーケンスを含む <paramref name="source" /> は、要素を含む。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="source" /> または <paramref name="keySelector" /> が null の場合。</exception>
        /// <exception cref="ArgumentException"><paramref name="mode"/> に未定義の値を指定した場合。</exception>
        public static Dictionary<TKey, TElement> ToDistinctedDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey>? comparer = null, DistinctMode mode = DistinctMode.TakeFirst)
        {
            var dict = new Dictionary<TKey, TElement>(comparer);
            switch (mode)
            {
                case DistinctMode.TakeFirst:
                    break;

                case DistinctMode.TakeLast:
                    // Reversing buffers the whole source and then reuses the take-first loop, so
                    // the last duplicate wins. elementSelector runs only for the item that is
                    // kept.
                    source = source.Reverse();
                    break;

                default:
                    throw new ArgumentException(nameof(mode));
            }

            foreach (var x in source)
            {
                var key = keySelector(x);
                if (!dict.ContainsKey(key))
                    dict.Add(key, elementSelector(x));
            }

            return dict;
        }
    }
}
