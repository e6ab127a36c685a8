/*
 * Lists the theme-controlled sizes; the only one so far is the tab bar height.
 */
namespace Garvivik.Client.Themes
{
    public enum GarvivikThemeDimensionTarget
    {
        TabBar_Height
    }
}
