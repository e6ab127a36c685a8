/*
 * Holds per-client settings keyed by UserClientId: the theme, announcement, promotion and passcode
 * flags, calendar band size, biometric lock status and attributes. It has no shallow-copy helper.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class UserClientPreferenceData : UserDataObjectBase
    {
        [NotNull] public UserClientId UserClientId { get; set; }
        [NotNull] public ThemeId ThemeId { get; set; }
        [NotNull] public bool AnnouncementEnabled { get; set; }
        [NotNull] public bool PromotionEnabled { get; set; }
        [NotNull] public bool PasscodeEnabled { get; set; }
        [NotNull] public Garvivik.Shared.CalendarBandSize CalendarBandSize { get; set; }
        [NotNull] public UserClientPreferenceAttributes Attributes { get; set; }
        [NotNull] public Garvivik.Shared.BiometricLockStatus BiometricLockStatus { get; set; }

        /// <summary>
        /// nameof gives the bare name UserClientPreference, so the label follows that symbol's
        /// name.
        /// </summary>
        public override string ToString() => $"{nameof(UserClientPreference)}({string.Join(", ", UserClientId)})";
    }
}
