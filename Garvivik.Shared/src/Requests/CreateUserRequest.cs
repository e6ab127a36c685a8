/*
 * Describes the creating device and app: device type, attribute and name, plus OS, OS version and
 * app version.
 */
namespace Garvivik.Shared.Requests
{
    public class CreateUserRequest
    {
        public DeviceTypes DeviceType { get; set; }
        public DeviceAttribute DeviceAttribute { get; set; }
        public DeviceName DeviceName { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
    }
}
