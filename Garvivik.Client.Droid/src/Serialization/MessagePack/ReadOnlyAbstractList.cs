/*
 * Read-only list wrapper that ReadOnlyAbstractListFormatter recognises, so a list whose element
 * type is abstract or an interface can be serialized with each element's runtime type. The public
 * constructor copies its input into an array, and the extension method is a shorthand for that
 * constructor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Droid.Serialization.MessagePack
{
    public class ReadOnlyAbstractList<T> : IReadOnlyList<T>
    {
        [System.Obsolete("シリアライザ用", true)]
        public ReadOnlyAbstractList()
        {
            _value = System.Array.Empty<T>();
        }

        public ReadOnlyAbstractList(IEnumerable<T> value)
        {
            // ToArray takes a snapshot, so later changes to the source sequence do not show
            // through; a null source throws.
            _value = value.ToArray();
        }

        private readonly IReadOnlyList<T> _value;

        public IEnumerator<T> GetEnumerator() => _value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public int Count => _value.Count;
        public T this[int index] => _value[index];
    }

    public static class ReadOnlyAbstractListExtensions
    {
        public static ReadOnlyAbstractList<T> ToReadOnlyAbstractList<T>(this IEnumerable<T> source)
        {
            return new ReadOnlyAbstractList<T>(source);
        }
    }
}
