/*
 * Converts a UserClientRealmObjectV1 into UserClientData: one client of a user, with its device
 * details, app version, authentication token and push notification token.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserClientData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserClientData ToData([NotNull] this UserClientRealmObjectV1 realmObject)
        {
            // ClientAuthenticationToken is the only field run through
            // RealmConvert.StringToPlainAuthenticationToken. PushNotificationToken, by contrast,
            // is assigned as a plain string. DeviceType and DeviceAttribute are cast from stored
            // ints without checks. DeviceName, OS, OSVersion and AppVersion are assigned as
            // stored.
            return new UserClientData
            {
                UserClientId = new UserClientId(realmObject.UserClientId),
                UserId = new UserId(realmObject.UserId),
                ClientAuthenticationToken = RealmConvert.StringToPlainAuthenticationToken(realmObject.ClientAuthenticationToken),
                DeviceType = (DeviceTypes)realmObject.DeviceType,
                DeviceAttribute = (DeviceAttribute)realmObject.DeviceAttribute,
                DeviceName = realmObject.DeviceName,
                OS = realmObject.OS,
                OSVersion = realmObject.OSVersion,
                AppVersion = realmObject.AppVersion,
                PushNotificationToken = realmObject.PushNotificationToken,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
