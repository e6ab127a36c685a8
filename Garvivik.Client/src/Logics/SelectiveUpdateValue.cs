/*
 * An immutable pair of a value and a flag saying whether to apply it; the constructor sets both.
 */
namespace Garvivik.Client.Logics
{
    public readonly struct SelectiveUpdateValue<T>
    {
        public T Value { get; }
        public bool RequireUpdate { get; }

        public SelectiveUpdateValue(T value, bool requireUpdate)
        {
            Value = value;
            RequireUpdate = requireUpdate;
        }
    }
}
