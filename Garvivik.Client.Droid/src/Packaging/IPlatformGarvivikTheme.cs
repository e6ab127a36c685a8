/*
 * Adds Android bitmap loading to a theme package; LoadImage is annotated as possibly returning
 * null.
 */
using Android.Graphics;
using JetBrains.Annotations;
using Garvivik.Client.Packaging;
using Garvivik.Client.Themes;

namespace Garvivik.Client.Droid.Packaging
{
    public interface IPlatformGarvivikTheme : IGarvivikTheme, IGarvivikPackage
    {
        [CanBeNull]
        Bitmap LoadImage(ThemeImageResourceName imageResourceName);
    }
}
