/*
 * Action bar background choices; Default is 0, Calendar is 1.
 */
namespace Garvivik.Client.Droid.Views
{
    public enum ActionBarBackgroundKind
    {
        Default,
        Calendar,
    }
}
