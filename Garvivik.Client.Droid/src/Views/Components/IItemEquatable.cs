/*
 * Untyped comparison of item identity and item contents against any object.
 */
namespace Garvivik.Client.Droid.Views.Components
{
    public interface IItemEquatable
    {
        bool IsItemSame(object other);

        bool IsContentsSame(object other);
    }
}
