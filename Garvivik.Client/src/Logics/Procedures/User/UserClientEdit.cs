/*
 * Decides whether the device's registered user client must be renewed. If so, it renews it through
 * the API, records the new client in the local database and preferences, and hands back an
 * authentication provider for it. Both public entry points share one core routine. RenewIfNeeded
 * passes false, so when no renewal happens, or a pending renewal fails, the result carries null.
 * GetAuthenticationProvider passes true and builds a provider from the stored client instead.
 * Subclasses supply the platform rule that forces a renewal and a hook that is told of the new
 * authentication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests;

namespace Garvivik.Client.Logics.Procedures.User
{
    public abstract class UserClientEdit
    {
        /// <summary>
        /// Platform-specific rule; returning true forces a renewal of the stored client id
        /// regardless of the pending-renewal preference.
        /// </summary>
        protected abstract bool RequireRenewClientByPlatform(UserClientId fromPreferenceStorage);

        public async Task<LogicResult> RenewIfNeeded(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Passes false, so no fallback provider is built and callers learn only whether a
            // renewal ran and how it went.
            return await GetAuthenticationProviderCore(cancellationToken, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a provider for the current client, renewing first when required; a failed
        /// pending renewal still yields a provider for the old client.
        /// </summary>
        public Task<LogicResult<IUserAuthenticationProvider>> GetAuthenticationProvider(CancellationToken cancellationToken = default(CancellationToken))
        {
            return GetAuthenticationProviderCore(cancellationToken, true);
        }

        private async Task<LogicResult<IUserAuthenticationProvider>> GetAuthenticationProviderCore(CancellationToken cancellationToken, bool generateNonRenewedAuthentication)
        {
            var preferenceUserClientId = GetPreferenceUserClientId();
            // Without a stored client id nothing can be renewed or authenticated, so this is
            // reported as critical rather than as an ordinary failure.
            if (!preferenceUserClientId.HasValue)
            {
                Logger.Warn("未ログイン状態でクライアント認証情報を取得しようとしました。");
                return LogicResult.Critical<IUserAuthenticationProvider>("ログインしていません。");
            }

            var deviceInfo = GarvivikApplication.Current.GetDeviceInfo();
            // A platform-forced renewal returns its result as is, including failure; there is no
            // fallback to the old client on this path.
            if (RequireRenewClientByPlatform(preferenceUserClientId.Value))
            {
                var oldUserAuthenticationProvider = GetOldUserAuthenticationProvider();

                return await RenewUserClient(oldUserAuthenticationProvider, deviceInfo, cancellationToken).ConfigureAwait(false);
            }

            // A stored value equal to the current client id marks a renewal request for that
            // client; with current id 42, a stored 42 triggers renewal, while any other value
            // skips it.
            var renewtedToUserClientId = GarvivikApplication.Current.PreferencesStorage.GetInt64(PreferencesStorage.Key.RegisteredToRenewUserClient);
            var preferenceUserClientIdValue = UserClientId.UnsafeGetValue(preferenceUserClientId.Value);
            if (renewtedToUserClientId == preferenceUserClientIdValue)
            {
                Logger.Info("UserClientId の Renew が要求されています。");

                var result = await RenewUserClient(GetOldUserAuthenticationProvider(), deviceInfo, cancellationToken).ConfigureAwait(false);
                if (result.IsSucceeded)
                    return result;

                // The failure is logged and the old client is used; the pending marker is not
                // cleared on this path, so a later call can try again.
                Logger.Info("Renew に失敗したので、次がんばります…");
                return generateNonRenewedAuthentication
                    ? LogicResult.Success<IUserAuthenticationProvider>(CreateAdHocUserAuthenticationProvider(preferenceUserClientId.Value))
                    : LogicResult.Success<IUserAuthenticationProvider>(null);
            }

            return generateNonRenewedAuthentication
                ? LogicResult.Success<IUserAuthenticationProvider>(CreateAdHocUserAuthenticationProvider(preferenceUserClientId.Value))
                : LogicResult.Success<IUserAuthenticationProvider>(null);

            // Chooses the credentials to renew with: before the user context is initialized it
            // picks a client from the database, afterwards it uses the live user context.
            IUserAuthenticationProvider GetOldUserAuthenticationProvider()
            {
                return !GarvivikApplication.Current.HasUserContextInitialized
                    // まだログインしていない状態でApp起動時にDB内のUserClientレコードをチェックしなければならない時に入る。
                    ? CreateAdHocUserAuthenticationProviderForRenew(preferenceUserClientId.Value)
                    // ユーザー初期化済みなので、仮想的ProviderをDBから作る必要はない。
                    : (IUserAuthenticationProvider)GarvivikApplication.Current.UserContext;
            }
        }

        private async Task<LogicResult<IUserAuthenticationProvider>> RenewUserClient(IUserAuthenticationProvider oldUserAuthenticationProvider, DeviceInfo deviceInfo, CancellationToken cancellationToken)
        {
            try
            {
                // Checked before any work, so a cancelled call makes no API request and no
                // database change.
                cancellationToken.ThrowIfCancellationRequested();

                // The old authentication is captured first because its user id and client id are
                // needed afterwards to mark the old records deleted.
                var oldUser = oldUserAuthenticationProvider.GetUserAuthentication();
                var client = new GarvivikApiClient(oldUserAuthenticationProvider).UserAuthentication;
                var request = new RenewClientRequest
                {
                    DeviceType = deviceInfo.DeviceType,
                    DeviceAttribute = deviceInfo.DeviceAttribute,
                    DeviceName = deviceInfo.DeviceName,
                    OS = deviceInfo.OS,
                    OSVersion = deviceInfo.OSVersion,
                    AppVersion = GarvivikApplication.Current.Version.VersionString
                };
                var response = await client.RenewClientAsync(request, cancellationToken);
                UserClientId newUserClientId;

                // Closing the old records and inserting the new ones are grouped in one
                // transaction that CompleteTransaction finishes.
                using (var db = DbRepositories.UserWithTransaction())
                {
                    UpdateUserClientData(db, oldUser.UserId, oldUser.UserClientId, response.UserClient);

                    db.CompleteTransaction();
                }

                newUserClientId = response.UserClient.UserClientId;
                var newUserAuthenticationProvider = new AdHocUserAuthenticationProvider(
                    oldUser.UserId, newUserClientId, response.UserClient.ClientAuthenticationToken);
                var newUser = newUserAuthenticationProvider.GetUserAuthentication();

                // The preferences are updated before the subclass hook and the user context
                // refresh, so that the refresh, checked by the assertion below, can pick up the
                // new client id.
                PreferencesStorage.SetUserClientId(GarvivikApplication.Current.PreferencesStorage, newUser.UserClientId);

                OnUserAuthenticationUpdated(newUser);

                if (GarvivikApplication.Current.HasUserContextInitialized)
                {
                    GarvivikApplication.Current.UserContext.Refresh();
                    Logger.Assert(GarvivikApplication.Current.UserContext.UserClientId == newUser.UserClientId, "");
                }

                Logger.Info($"UserClientId を再発行しました: {oldUser.UserClientId} -> {newUser.UserClientId}");

                return LogicResult.Success<IUserAuthenticationProvider>(newUserAuthenticationProvider);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                // Exceptions, including the cancellation thrown above, become a failed result with
                // a null provider rather than propagating.
                return LogicResult.FromException(ex).OfType<IUserAuthenticationProvider>(null);
            }
        }

        protected abstract void OnUserAuthenticationUpdated(UserAuthentication userAuthentication);

        /// <summary>
        /// Virtual so subclasses can supply the stored client id from elsewhere; null means no
        /// client id is stored.
        /// </summary>
        protected virtual UserClientId? GetPreferenceUserClientId()
        {
            return PreferencesStorage.GetUserClientId(GarvivikApplication.Current.PreferencesStorage);
        }

        /// <summary>
        /// Builds a provider from the locally stored record of the given client, so it relies on
        /// that record being present in the database.
        /// </summary>
        private static IUserAuthenticationProvider CreateAdHocUserAuthenticationProvider(UserClientId userClientId)
        {
            using (var repository = DbRepositories.UserContext())
            {
                var userClient = repository.GetUserClient(userClientId);

                return new AdHocUserAuthenticationProvider(userClient.UserId, userClient.UserClientId, userClient.ClientAuthenticationToken);
            }
        }

        protected virtual IUserAuthenticationProvider CreateAdHocUserAuthenticationProviderForRenew(UserClientId preferenceUserClientId)
        {
            IReadOnlyList<UserClientData> userClients;
            using (var repository = DbRepositories.UserContext())
            {
                userClients = repository.GetUserClients(false);
            }

            // With no records there is nothing to renew from, so this throws; RenewUserClient is
            // not reached.
            if (userClients.IsEmpty())
                throw new InvalidOperationException("UserClient レコードが 1 件もありません。");

            // Selection example: of A (deleted, matches the preference), B (active, older) and C
            // (active, newer), C wins, because not being deleted outranks matching the preference,
            // and creation time breaks the remaining tie.
            var writeTarget = userClients.OrderByDescending(x => !x.ClientDeletedAt.HasValue).ThenByDescending(x => x.UserClientId == preferenceUserClientId).ThenByDescending(x => x.ClientCreatedAt).First();

            return new AdHocUserAuthenticationProvider(writeTarget.UserId, writeTarget.UserClientId, writeTarget.ClientAuthenticationToken);
        }

        /// <summary>
        /// Soft-deletes the old client and its preference by stamping the current client time, then
        /// inserts the new client and its preference as not yet synchronized; missing old records
        /// are skipped.
        /// </summary>
        private static void UpdateUserClientData(IUserRepository db, UserId userId, UserClientId oldUserClientId, Shared.Responses.Synchronization.UserClientResponse response)
        {
            var oldUserClient = db.GetUserClient(oldUserClientId);
            var oldUserClientPreference = db.GetUserClientPreference(oldUserClientId);
            var userClientIdValue = UserClientId.UnsafeGetValue(response.UserClientId);

            // One timestamp is taken so that both deletion markers match.
            var now = RealmConvert.JstClientDateTimeToDateTimeOffset(GarvivikApplication.Current.Clock.Now().ClientDateTime);
            if (oldUserClient != null)
            {
                oldUserClient.ClientDeletedAt = now;
            }

            if (oldUserClientPreference != null)
            {
                oldUserClientPreference.ClientDeletedAt = now;
            }

            db.Insert(new UserClientRealmObjectV1
            {
                UserClientId = userClientIdValue,
                UserId = UserId.UnsafeGetValue(userId),
                ClientAuthenticationToken = RealmConvert.PlainAuthenticationTokenToString(response.ClientAuthenticationToken),
                DeviceType = (int)response.DeviceType,
                DeviceAttribute = (int)response.DeviceAttribute,
                DeviceName = response.DeviceName,
                OS = response.OS,
                OSVersion = response.OSVersion,
                AppVersion = response.AppVersion,
                PushNotificationToken = null,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(response.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(response.ClientUpdatedAt),
                ClientDeletedAt = null,
                SynchronizationState = (int)SynchronizationState.NotAdded
            });

            // The new client's preferences carry over the old values where an old preference
            // record exists, and fall back to defaults when it is missing.
            db.Insert(new UserClientPreferenceRealmObjectV1
            {
                UserClientId = userClientIdValue,
                ThemeId = oldUserClientPreference?.ThemeId ?? ThemeId.UnsafeGetValue(DefaultValues.UserClientPreference.ThemeId),
                AnnouncementEnabled = oldUserClientPreference?.AnnouncementEnabled ?? DefaultValues.UserClientPreference.AnnouncementEnabled,
                PromotionEnabled = oldUserClientPreference?.PromotionEnabled ?? DefaultValues.UserClientPreference.PromotionEnabled,
                PasscodeEnabled = oldUserClientPreference?.PasscodeEnabled ?? DefaultValues.UserClientPreference.PromotionEnabled,
                CalendarBandSize = oldUserClientPreference?.CalendarBandSize ?? (int)DefaultValues.UserClientPreference.CalendarBandSize,
                Attributes = oldUserClientPreference?.Attributes ?? (int)DefaultValues.UserClientPreference.Attributes,
                BiometricLockStatus = oldUserClientPreference?.BiometricLockStatus ?? (int)DefaultValues.UserClientPreference.BiometricLockStatus,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(response.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(response.ClientUpdatedAt),
                ClientDeletedAt = null,
                SynchronizationState = (int)SynchronizationState.NotAdded
            });
        }
    }
}
