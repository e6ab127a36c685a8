/*
 * Three drawer visibility states, from Hidden at 0 to Expanded at 2.
 */
namespace Garvivik.Client.Droid.ViewModels
{
    public enum DrawerVisibility
    {
        Hidden,
        Shown,
        Expanded,
    }
}
