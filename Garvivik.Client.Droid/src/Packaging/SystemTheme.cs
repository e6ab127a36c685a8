/*
 * Android theme that fulfils the platform image-loading hook, returning null for every requested
 * image.
 */
using Android.Graphics;
using Garvivik.Client.Themes;

namespace Garvivik.Client.Droid.Packaging
{
    public class SystemTheme : SystemThemeBase, IPlatformGarvivikTheme
    {
        Bitmap IPlatformGarvivikTheme.LoadImage(ThemeImageResourceName imageResourceName) => null;
    }
}
