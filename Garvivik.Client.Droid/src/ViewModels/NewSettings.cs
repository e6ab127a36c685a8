/*
 * Maps each newly added setting key to the Android app version that introduced it; at present the
 * only entry is DrawerType, at 6.4.0.
 */
using System.Collections.Generic;
using Garvivik.Shared;

#nullable enable
namespace Garvivik.Client.Droid.ViewModels
{
    public static class NewSettings
    {
        public enum Key
        {
            DrawerType,
        }

        public static readonly IReadOnlyDictionary<Key, AppVersion> IntroducedVersions = new Dictionary<Key, AppVersion>
        {
            [Key.DrawerType] = new(DeviceTypes.Android, 6, 4, 0)
        };
    }
}
