/*
 * Three container event kinds, with implicit values 0, 1 and 2.
 */
namespace Garvivik.Client.Droid.ViewModels
{
    public enum CalendarAdornerContainerEvent
    {
        Add,
        Remove,
        Update,
    }
}
