/*
 * Direction of a reorder move; Up is 0, Down is 1.
 */
namespace Garvivik.Client.Droid.ViewModels
{
    public enum ReorderingDirection
    {
        Up,
        Down,
    }
}
