/*
 * Maps a UserClientPreferenceRealmObjectV1 to UserClientPreferenceData. These are per-client
 * settings: theme, announcement and promotion flags, passcode flag, biometric lock status and
 * calendar band size.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserClientPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserClientPreferenceData ToData([NotNull] this UserClientPreferenceRealmObjectV1 realmObject)
        {
            // The record is keyed only by UserClientId, so these settings belong to a client
            // rather than to a user ID. CalendarBandSize, Attributes and BiometricLockStatus are
            // each a bare enum cast. PasscodeEnabled and BiometricLockStatus are mapped
            // independently, with no consistency check between them here.
            return new UserClientPreferenceData
            {
                UserClientId = new UserClientId(realmObject.UserClientId),
                ThemeId = new ThemeId(realmObject.ThemeId),
                AnnouncementEnabled = realmObject.AnnouncementEnabled,
                PromotionEnabled = realmObject.PromotionEnabled,
                PasscodeEnabled = realmObject.PasscodeEnabled,
                CalendarBandSize = (CalendarBandSize)realmObject.CalendarBandSize,
                Attributes = (UserClientPreferenceAttributes)realmObject.Attributes,
                BiometricLockStatus = (BiometricLockStatus)realmObject.BiometricLockStatus,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
