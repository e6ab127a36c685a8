/*
 * Granted and Denied reuse Android's permission values so they can be cast both ways;
 * DeniedWithMute adds -2.
 */
using Android.Content;
using AndroidX.Annotations;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
namespace Garvivik.Client.Droid.Infrastructures
{
    public enum AndroidPermissionState
    {
        Granted = (int) Android.Content.PM.Permission.Granted,
        Denied = (int) Android.Content.PM.Permission.Denied,
        DeniedWithMute = -2,
    }
}
