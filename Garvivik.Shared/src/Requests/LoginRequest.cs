/*
 * Carries login credentials, one string that may be a screen name or an email address plus a
 * Password, together with device and app details.
 */
namespace Garvivik.Shared.Requests
{
    public class LoginRequest
    {
        public string ScreenNameOrEmailAddress { get; set; }
        public Password Password { get; set; }
        public DeviceTypes DeviceType { get; set; }
        public DeviceAttribute DeviceAttribute { get; set; }
        public DeviceName DeviceName { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
    }
}
