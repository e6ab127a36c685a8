/*
 * Exposes the theme provider and action bar appearance, and can invalidate the options menu.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IThemePresenter
    {
        IThemeProvider GarvivikTheme { get; }
        ThemeActionBarAppearance Appearance { get; }

        void InvalidateOptionsMenu();
    }
}
