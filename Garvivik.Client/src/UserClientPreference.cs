/*
 * Holds a client's preferences, such as theme, announcement and promotion switches, calendar band
 * size, attributes and biometric lock status, as reactive properties filled by Refresh. The client
 * id is passed to each Refresh call and is not stored, so one instance can be refreshed from any
 * client's record. Subscribers see only the read-only views, and the values keep their type
 * defaults until the first successful Refresh.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Responses;

namespace Garvivik.Client
{
    public sealed class UserClientPreference : IDisposable
    {
        [NotNull] private readonly ReactiveProperty<ThemeId> _themeId = new ReactiveProperty<ThemeId>();
        [NotNull] private readonly ReactiveProperty<bool> _announcementEnabled = new ReactiveProperty<bool>();
        [NotNull] private readonly ReactiveProperty<bool> _promotionEnabled = new ReactiveProperty<bool>();
        [NotNull] private readonly ReactiveProperty<CalendarBandSize> _calendarBandSize = new ReactiveProperty<CalendarBandSize>();
        /// <summary>
        /// Loaded and disposed like the others but has no public read-only view.
        /// </summary>
        [NotNull] private readonly ReactiveProperty<UserClientPreferenceAttributes> _attributes = new ReactiveProperty<UserClientPreferenceAttributes>();
        [NotNull] private readonly ReactiveProperty<BiometricLockStatus> _biometricLockStatus = new ReactiveProperty<BiometricLockStatus>();

        public IReadOnlyReactiveProperty<ThemeId> ThemeId => _themeId;
        public IReadOnlyReactiveProperty<bool> AnnouncementEnabled => _announcementEnabled;
        public IReadOnlyReactiveProperty<bool> PromotionEnabled => _promotionEnabled;
        public IReadOnlyReactiveProperty<CalendarBandSize> CalendarBandSize => _calendarBandSize;
        public IReadOnlyReactiveProperty<BiometricLockStatus> BiometricLockStatus => _biometricLockStatus;

        /// <summary>
        /// Throws UserContextInitializationException when no record exists for clientId, and every
        /// property keeps its previous value in that case. Otherwise the six values are set in
        /// order and the method returns this for chaining.
        /// </summary>
        public UserClientPreference Refresh(UserClientId clientId)
        {
            // The database context is disposed when the method returns.
            using var dbCtx = DbRepositories.UserContext();

            var result = dbCtx.GetUserClientPreferenceOrNull(clientId);
            if (result == null)
            {
                throw new UserContextInitializationException("UserClientPreference をご用意できませんでした: レコードが見つかりません。");
            }

            _themeId.Value = result.ThemeId;
            _announcementEnabled.Value = result.AnnouncementEnabled;
            _promotionEnabled.Value = result.PromotionEnabled;
            _calendarBandSize.Value = result.CalendarBandSize;
            _attributes.Value = result.Attributes;
            _biometricLockStatus.Value = result.BiometricLockStatus;
            return this;
        }

        /// <summary>
        /// Disposes all six properties, including _attributes, which has no public view.
        /// </summary>
        public void Dispose()
        {
            _themeId.Dispose();
            _announcementEnabled.Dispose();
            _promotionEnabled.Dispose();
            _calendarBandSize.Dispose();
            _attributes.Dispose();
            _biometricLockStatus.Dispose();
        }
    }
}
