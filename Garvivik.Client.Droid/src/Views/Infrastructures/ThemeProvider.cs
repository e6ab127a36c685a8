/*
 * Supplies two theme sources for views: Current follows the application's theme through a
 * registered listener, while ForceSystem keeps the system theme. Both build status bar flags from
 * the held theme with ThemeHelper. Both read GarvivikApplication.Current when a ThemeProvider is
 * created, so the application must already exist.
 */
using Android.Views;
using Garvivik.Client.Reactive;
using Garvivik.Client.Themes;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public class ThemeProvider
    {
        public IThemeProvider Current { get; } = new DependsOnUserSettings();
        public IThemeProvider ForceSystem { get; } = new Fixed(GarvivikApplication.Current.Theme.System);

        private class DependsOnUserSettings : IThemeProvider
        {
            IReadOnlyReactiveProperty<IGarvivikTheme> IThemeProvider.Current => _current;

            private readonly SystemUiFlags _optionalFlags;
            private readonly ReactiveProperty<IGarvivikTheme> _current = new ReactiveProperty<IGarvivikTheme>();
            public DependsOnUserSettings(SystemUiFlags optionalFlags = SystemUiFlags.Visible)
            {
                _optionalFlags = optionalFlags;
                // Each theme the listener reports overwrites _current, so later GetAppliedStyle
                // calls use the newest theme.
                GarvivikApplication.Current.Theme.RegisterListener(x => _current.Value = x, true, true);
            }

            /// <summary>
            /// The default Visible flag is zero, so OR-ing it leaves the helper's flags unchanged;
            /// other optional flags are added on top.
            /// </summary>
            public SystemUiFlags GetAppliedStyle(GarvivikActivityBase activity, SystemUiFlags currentFlags) =>
                Helpers.ThemeHelper.GetStatusBarStyle(_current.Value, currentFlags) | _optionalFlags;
        }

        private class Fixed : IThemeProvider
        {
            IReadOnlyReactiveProperty<IGarvivikTheme> IThemeProvider.Current => _current;

            private readonly IReadOnlyReactiveProperty<IGarvivikTheme> _current;
            public Fixed(IGarvivikTheme theme)
            {
                // Nothing writes this property again, so the theme stays as passed in.
                _current = new ReactiveProperty<IGarvivikTheme>(theme);
            }

            public SystemUiFlags GetAppliedStyle(GarvivikActivityBase activity, SystemUiFlags currentFlags) =>
                Helpers.ThemeHelper.GetStatusBarStyle(_current.Value, currentFlags);
        }
    }
}
