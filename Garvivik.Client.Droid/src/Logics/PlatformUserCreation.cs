/*
 * Android user creation that copies the created user's id, client id and token into backup
 * storage, and can log in again from a previous authentication. The backup login first renews the
 * client on the server using the old credentials. It then writes a placeholder user record to the
 * database and runs an outbound sync with the new credentials. Finally it rebuilds the preferences
 * from the user record in the database after that sync. On failure it reports the problem,
 * optionally logs the app out, and stores any newly issued credentials in backup storage so the
 * login can be attempted again.
 */
using System;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Logics
{
    using Garvivik.Client.Logics;
    using Garvivik.Client.Logics.Procedures.User;
    using Garvivik.Shared.Requests;

    public class PlatformUserCreation : UserCreation
    {
        /// <summary>
        /// Called with the server responses after a user is created; stores the new identifiers and
        /// client token in backup storage.
        /// </summary>
        protected override void OnUserCreated(Shared.Responses.Synchronization.UserResponse userResponse, Shared.Responses.Synchronization.UserClientResponse userClientResponse)
        {
            PlatformGarvivikApplication.Current.BackupStorage.SetUserId(userResponse.UserId);
            PlatformGarvivikApplication.Current.BackupStorage.SetUserClientId(userClientResponse.UserClientId);
            PlatformGarvivikApplication.Current.BackupStorage.SetAuthenticationToken(userClientResponse.ClientAuthenticationToken);
        }

        /// <summary>
        /// Every exception inside is caught, so failures come back as a LogicResult.
        /// requireCleanIfFailed decides whether a failure also logs the app out.
        /// </summary>
        public async Task<LogicResult> LoginFromBackupAsync(IUserAuthenticationProvider oldAuthenticationProvider, bool requireCleanIfFailed)
        {
            // Declared outside the try so the catch block can tell whether the server already
            // issued a new client and save its credentials.
            IUserAuthenticationProvider? newAuthenticationProvider = null;
            
            try
            {
                var deviceInfo = GarvivikApplication.Current.GetDeviceInfo();
                // The renew call is authenticated with the old credentials; the new ones exist
                // only after it returns.
                var garvivikApiClient = new GarvivikApiClient(oldAuthenticationProvider);
                var userAuthentication = garvivikApiClient.UserAuthentication;

                var request = new RenewClientRequest
                {
                    DeviceType = deviceInfo.DeviceType,
                    DeviceAttribute = deviceInfo.DeviceAttribute,
                    DeviceName = deviceInfo.DeviceName,
                    OS = deviceInfo.OS,
                    OSVersion = deviceInfo.OSVersion,
                    AppVersion = GarvivikApplication.Current.Version.VersionString
                };
                // default is passed as the cancellation token, so nothing here can cancel the
                // renew request.
                var response = await userAuthentication.RenewClientAsync(request, default);

                var oldAuthentication = oldAuthenticationProvider.GetUserAuthentication();
                var userId = oldAuthentication.UserId;

                // Combines the old user id with the newly issued client id and token: the user id
                // stays the same while the client changes.
                newAuthenticationProvider = new AdHocUserAuthenticationProvider(userId, response.UserClient.UserClientId, response.UserClient.ClientAuthenticationToken);

                // The placeholder user uses default name and registration type, with both client
                // timestamps set to now. CompleteTransaction is reached only if
                // ApplyLoginResponseToDatabase does not throw.
                using (var users = DbRepositories.UserWithTransaction())
                {
                    var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                    
                    var loginResponse = new Shared.Responses.LoginResponse
                    {
                        User = new Shared.Responses.Synchronization.UserResponse()
                        {
                            UserId = userId,
                            EmailAddress = null,
                            ScreenName = null,
                            Name = DefaultValues.User.Name,
                            RegistrationType = DefaultValues.User.RegistrationType,
                            RegisteredAt = null,
                            IsAdHidden = false,
                            ClientCreatedAt = now,
                            ClientUpdatedAt = now,
                            ClientDeletedAt = null
                        },
                        UserClient = response.UserClient,
                    };

                    ApplyLoginResponseToDatabase(loginResponse, users);
                    
                    users.CompleteTransaction();
                }

                // Runs with the new credentials. A failed result is rethrown so the catch block
                // handles it like any other error, with the sync exception as the inner exception.
                var outboundResult = await new OutboundSynchronizer(newAuthenticationProvider).RunAsync(OutboundSyncType.BackupRestore).ConfigureAwait(false);
                if (!outboundResult.IsSucceeded)
                {
                    throw new InvalidOperationException("Outbound 同期に失敗しました。", outboundResult.Exception);
                }
                // Preference storage states are updated from the sync result before the
                // preferences are rebuilt; the same update runs again after
                // ApplyLoginResponseToPreference.
                await outboundResult.UpdateStatesAsync(OutboundResultCategory.PreferenceStorage).ConfigureAwait(false);

                var newAuthentication = newAuthenticationProvider.GetUserAuthentication();

                UserData user;
                // Reads back the user record present after the sync; its fields replace the
                // placeholder values written above.
                using (var users = DbRepositories.UserContext())
                {
                    user = users.GetFirstUserOrNull();
                }
                // A missing record is treated as a failure and goes through the catch block.
                if (user == null)
                {
                    throw new InvalidOperationException("バックアップ情報からのログインで Outbound 同期後に User レコードが見つかりませんでした。");
                }
                
                // Built from the database record, except RegisteredAt, which is null, and
                // UserClient, which comes from the renew response.
                var backupLoginResponse = new Shared.Responses.LoginResponse
                {
                    User = new Shared.Responses.Synchronization.UserResponse()
                    {
                        UserId = user.UserId,
                        EmailAddress = user.EmailAddress,
                        ScreenName = user.ScreenName,
                        Name = user.Name,
                        RegistrationType = user.RegistrationType,
                        RegisteredAt = null,
                        IsAdHidden = user.IsAdHidden,
                        ClientCreatedAt = user.ClientCreatedAt,
                        ClientUpdatedAt = user.ClientUpdatedAt,
                        ClientDeletedAt = user.ClientDeletedAt
                    },
                    UserClient = response.UserClient,
                };
                ApplyLoginResponseToPreference(backupLoginResponse);

                await outboundResult.UpdateStatesAsync(OutboundResultCategory.PreferenceStorage);
                
                // Clears the stored initialization result once the switch to the new client is
                // complete.
                GarvivikApplication.Current.Initialization.ClearInitializationResult();
                
                Logger.Info($"バックアップ情報からログインしました。: {oldAuthentication.UserClientId} -> {newAuthentication.UserClientId}");

                return LogicResult.Success();
            }
            catch (Exception ex)
            {
                // Every failure, including the two thrown above, is logged and reported with the
                // old client id and, if one was issued, the new client id.
                Logger.Error(ex);

                var authentication = oldAuthenticationProvider.GetUserAuthentication();
                ProblemReport.Send(
                    ProblemReportCategory.LoginFromAndroidBackup,
                    $"バックアップ情報からのログインに失敗。 OldUserClientId: {authentication.UserClientId}, NewUserClientId: {newAuthenticationProvider?.GetUserAuthentication().UserClientId}",
                    authentication.UserId,
                    authentication.UserClientId,
                    ex);

                // Logs out only when the caller asks for it.
                if (requireCleanIfFailed)
                {
                    GarvivikApplication.Current.CleanForLogout();
                }

                // Only when the renew call succeeded are its credentials written to backup
                // storage, so a later attempt starts from the new client instead of the old one.
                if (newAuthenticationProvider != null)
                {
                    var newAuthentication = newAuthenticationProvider.GetUserAuthentication();
                    SetBackupAuthentication(newAuthentication);
                    Logger.Info($"バックアップ情報からのログインを再試行できるようにしました。");
                }

                return LogicResult.FromException(ex);
            }
        }

        /// <summary>
        /// Writes user id, client id and token to backup storage; being internal, other code in
        /// this assembly can reuse it.
        /// </summary>
        internal static void SetBackupAuthentication(UserAuthentication authentication)
        {
            PlatformGarvivikApplication.Current.BackupStorage.SetUserId(authentication.UserId);
            PlatformGarvivikApplication.Current.BackupStorage.SetUserClientId(authentication.UserClientId);
            PlatformGarvivikApplication.Current.BackupStorage.SetAuthenticationToken(authentication.ClientToken);
        }
    }
}
