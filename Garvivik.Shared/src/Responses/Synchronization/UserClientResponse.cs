namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// A registered client device of the user, as the server returns it on creation, login and
    /// renewal; the authentication token is the one the client signs later requests with.
    /// </summary>
    public class UserClientResponse : SynchronizationResponseBase
    {
        public UserClientId UserClientId { get; set; }
        public PlainAuthenticationToken ClientAuthenticationToken { get; set; }
        public DeviceTypes DeviceType { get; set; }
        public DeviceAttribute DeviceAttribute { get; set; }
        public string DeviceName { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
    }
}
