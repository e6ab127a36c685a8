/*
 * Supplies the current theme reactively and computes system UI flags for an activity from its
 * current flags.
 */
using Android.Views;
using Garvivik.Client.Reactive;
using Garvivik.Client.Themes;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IThemeProvider
    {
        IReadOnlyReactiveProperty<IGarvivikTheme> Current { get; }

        SystemUiFlags GetAppliedStyle(GarvivikActivityBase activity, SystemUiFlags currentFlags);
    }
}
