/*
 * Describes one client of a user: its id, user id and authentication token, plus device details
 * that outside code can assign but not read. Unlike most records here, it has no ShallowClone.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class UserClientData : UserDataObjectBase
    {
        /// <summary>
        /// These are backing fields for the setter-only device properties below, so only code
        /// inside this class can read them.
        /// </summary>
        private DeviceTypes deviceTypes;
        private DeviceAttribute deviceAttribute;
        private string deviceName;
        private string os;
        private string osVersion;
        private string appVersion;
        private string pushNotificationToken;

        /// <summary>
        /// Unlike UserId and the token, this id is not marked [NotNull].
        /// </summary>
        public UserClientId UserClientId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public PlainAuthenticationToken ClientAuthenticationToken { get; set; }
        [NotNull] public DeviceTypes DeviceType { set { deviceTypes = value; } }
        [NotNull] public DeviceAttribute DeviceAttribute { set { deviceAttribute = value; } }
        [NotNull] public string DeviceName { set { deviceName = value; } }
        [NotNull] public string OS { set { os = value; } }
        [NotNull] public string OSVersion { set { osVersion = value; } }
        [NotNull] public string AppVersion { set { appVersion = value; } }
        public string PushNotificationToken { set { pushNotificationToken = value; } }

        public override string ToString() => $"UserClient({string.Join(", ", UserClientId)})";
    }
}
