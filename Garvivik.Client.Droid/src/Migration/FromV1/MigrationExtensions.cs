/*
 * Builds a RenewClientRequest for the migration by copying five device fields from a DeviceInfo,
 * while the app version comes from the running application rather than from the device info.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Garvivik.Shared.Requests;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    /// <summary>
    /// AppVersion is read from GarvivikApplication.Current on every call, so each request carries
    /// the version of the app that is running now.
    /// </summary>
    public static class MigrationExtensions
    {
        /// <summary>
        /// <see cref="ClientService"/> に使われることを意図して、 <see cref="Garvivik.Client.Logics.DeviceInfo"/> から <see cref="RenewClientRequest"/> を生成する。
        /// </summary>
        public static RenewClientRequest ToRequest(this Garvivik.Client.Logics.DeviceInfo deviceInfo)
            => new RenewClientRequest()
            {
                DeviceType = deviceInfo.DeviceType,
                DeviceAttribute = deviceInfo.DeviceAttribute,
                DeviceName = deviceInfo.DeviceName,
                OS = deviceInfo.OS,
                OSVersion = deviceInfo.OSVersion,
                AppVersion = GarvivikApplication.Current.Version.VersionString
            };
    }
}
