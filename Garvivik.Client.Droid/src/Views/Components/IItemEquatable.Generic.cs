/*
 * Typed form of IItemEquatable that compares item identity and contents against a T.
 */
namespace Garvivik.Client.Droid.Views.Components
{
    public interface IItemEquatable<in T> : IItemEquatable
    {
        bool IsItemSame(T other);

        bool IsContentsSame(T other);
    }
}
