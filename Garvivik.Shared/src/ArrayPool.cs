/*
 * Lends an array from the shared pool through an out parameter and returns a ref-struct handle
 * whose Dispose gives that same array back.
 */
using System.Buffers;

namespace Garvivik.Shared
{
    public static class ArrayPool
    {
        public static Disposable<T> Rent<T>(int minimumLength, out T[] array)
        {
            // The pool may hand back an array longer than minimumLength.
            array = System.Buffers.ArrayPool<T>.Shared.Rent(minimumLength);
            return new Disposable<T>(array);
        }

        public readonly ref struct Disposable<T>
        {
            readonly T[] _array;

            public Disposable(T[] array)
            {
                _array = array;
            }

            public void Dispose()
            {
                System.Buffers.ArrayPool<T>.Shared.Return(_array);
            }
        }
    }
}
