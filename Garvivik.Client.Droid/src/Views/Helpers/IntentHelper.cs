/*
 * Holds the intent extra key named IsLaunchedFromExternal.
 */
using Android.Content;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class IntentHelper
    {
        const string _isLaunchedFromExternalExtraKey = "IsLaunchedFromExternal";
    }
}
