/*
 * Provides four shared status-bar setting instances. Three report themselves enabled. Only the
 * disabled one turns the handling off, and it also resolves any initial appearance to None.
 */
namespace Garvivik.Client.Droid.Views.Infrastructures;

public static class KnownStatusBarSettings
{
    public static readonly IStatusBarSettings Default = new ThemeBasedSettings();
    public static readonly IStatusBarSettings Light = new LightSettings();
    public static readonly IStatusBarSettings ByMainColor = new ThemeMainColorBasedSettings();
    public static readonly IStatusBarSettings Disabled = new DisabledSettings();

    private class ThemeBasedSettings : IStatusBarSettings
    {
        public bool IsEnabled => true;
    }

    private class ThemeMainColorBasedSettings : IStatusBarSettings
    {
        public bool IsEnabled => true;
    }

    private class LightSettings : IStatusBarSettings
    {
        public bool IsEnabled => true;
    }

    private class DisabledSettings : IStatusBarSettings
    {
        public bool IsEnabled => false;

        public GarvivikWindowInsetsControllerAppearance GetAppliedStyle(IThemePresenter presenter, GarvivikWindowInsetsControllerAppearance initialFlags)
        {
            // Both the presenter and initialFlags are ignored, so the result is None whatever the
            // theme.
            return GarvivikWindowInsetsControllerAppearance.None;
        }
    }
}
