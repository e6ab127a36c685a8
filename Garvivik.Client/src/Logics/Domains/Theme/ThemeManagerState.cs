/*
 * Load states for the theme manager, the same four as StampManagerState.
 */
namespace Garvivik.Client.Logics.Domains.Theme
{
    public enum ThemeManagerState
    {
        Initial,
        Loading,
        Loaded,
        Offline,
    }
}
