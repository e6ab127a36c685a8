/*
 * Holds a read-only description of a device: its type, its attribute, its operating system and its
 * version.
 */
using System.Reactive.Subjects;
using Garvivik.Shared;

namespace Garvivik.Client.Logics
{
    public class DeviceInfo
    {
        public DeviceTypes DeviceType { get; }
        public DeviceAttribute DeviceAttribute { get; }
        public DeviceName DeviceName { get; }
        public string OS { get; }
        public string OSVersion { get; }

        public DeviceInfo(DeviceTypes deviceType, DeviceAttribute deviceAttribute, string deviceModelName,
            string deviceName, string os, string osVersion)
        {
            DeviceType = deviceType;
            DeviceAttribute = deviceAttribute;
            // The model name and the device name are combined into one DeviceName value here.
            DeviceName = new DeviceName(deviceModelName, deviceName);
            OS = os;
            OSVersion = osVersion;
        }
    }
}
