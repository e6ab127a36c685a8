/*
 * The two sizes a drawer can have: Shown and Expanded.
 */
namespace Garvivik.Client.Droid.ViewModels
{
    public enum DrawerSize
    {
        Shown,
        Expanded
    }
}
