/*
 * Describes one user client: its device name, OS, OS version, app version and push notification
 * token. It is keyed by a plain UserClientId that DailyReminderPreferenceRequest refers to.
 */
namespace Garvivik.Shared.Requests.Synchronization
{
    public class UserClientRequest : SynchronizationRequestBase, IIdentifiable<UserClientId>
    {
        public UserClientId UserClientId { get; set; }
        UserClientId IIdentifiable<UserClientId>.ObjectId => UserClientId;
        public RequestProperty<string> DeviceName { get; set; }
        public RequestProperty<string> OS { get; set; }
        public RequestProperty<string> OSVersion { get; set; }
        public RequestProperty<string> AppVersion { get; set; }
        public RequestProperty<string> PushNotificationToken { get; set; }
    }
}
