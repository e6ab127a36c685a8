/*
 * Three view state options, KeepCurrent at 0 through DisableIfButton at 2.
 */
namespace Garvivik.Client.Droid.Views.Helpers
{
    public enum ExecutingViewState
    {
        KeepCurrent,
        Disable,
        DisableIfButton,
    }
}
