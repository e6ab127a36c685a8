/*
 * Widget click kinds with fixed values 0 to 2.
 */
namespace Garvivik.Client.Droid.Views.Helpers
{
    public enum TodoWidgetClickType
    {
        Finish = 0,
        Star = 1,
        Row = 2,
    }
}
