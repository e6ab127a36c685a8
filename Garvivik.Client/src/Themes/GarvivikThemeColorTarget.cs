/*
 * Lists the parts of the screen that a theme can colour, grouped by area: main, status bar,
 * navigation bar, controls and tab bar.
 */
namespace Garvivik.Client.Themes
{
    public enum GarvivikThemeColorTarget
    {
        Main,
        StatusBar,
        NavigationBar_Background,
        NavigationBar_Foreground,
        NavigationBar_Border,
        Control_Background,
        Control_Foreground,
        TabBar_Active,
        TabBar_Inactive,
        TabBar_Background,
        TabBar_CenterButton_Background,
        TabBar_CenterButton_Foreground
    }
}
