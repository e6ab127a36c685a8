/*
 * Whether status bar styling applies, and the appearance flags it produces from a theme presenter
 * and a set of starting flags.
 */
namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IStatusBarSettings
    {
        bool IsEnabled { get; }
        GarvivikWindowInsetsControllerAppearance GetAppliedStyle(IThemePresenter presenter, GarvivikWindowInsetsControllerAppearance initialFlags);
    }
}
