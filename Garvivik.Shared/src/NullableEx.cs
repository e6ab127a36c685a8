/*
 * Wraps a value of a struct type in Nullable<T> that always has a value.
 */
namespace Garvivik.Shared
{
    public static class NullableEx
    {
        public static T? Cast<T>(T value)
            where T : struct
            => new T?(value);
    }
}
