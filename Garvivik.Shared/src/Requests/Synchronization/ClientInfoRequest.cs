/*
 * Holds device and app details as RequestProperty fields, so each may be unspecified, and stamps
 * them with a plain ClientUpdatedAt. Unlike the sync entities, it has no id and no base class.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class ClientInfoRequest
    {
        public RequestProperty<DeviceTypes> DeviceType { get; set; }
        public RequestProperty<DeviceAttribute> DeviceAttribute { get; set; }
        public RequestProperty<DeviceName> DeviceName { get; set; }
        public RequestProperty<string> OS { get; set; }
        public RequestProperty<string> OSVersion { get; set; }
        public RequestProperty<string> AppVersion { get; set; }

        public JstClientDateTime ClientUpdatedAt { get; set; }
    }
}
