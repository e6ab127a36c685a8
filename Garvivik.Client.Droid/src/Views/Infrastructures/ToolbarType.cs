/*
 * Toolbar kinds, with Undefined as the default 0 value.
 */
namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public enum ToolbarType
    {
        Undefined,
        Back,
        Close,
    }
}
