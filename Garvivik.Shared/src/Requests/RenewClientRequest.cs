/*
 * Carries the same device and app fields as CreateUserRequest, with no user or credential data.
 */
namespace Garvivik.Shared.Requests
{
    public class RenewClientRequest
    {
        public DeviceTypes DeviceType { get; set; }
        public DeviceAttribute DeviceAttribute { get; set; }
        public DeviceName DeviceName { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
    }
}
