/*
 * Registers a new user or logs an existing one in through the API, writes the returned user
 * records to the local database in one transaction, pushes pending local changes to the server,
 * stores client preferences, and reinitializes the application. Both public flows follow the same
 * order: API call, database transaction, outbound sync, preference update, then user and calendar
 * initialization. Any exception is logged, usually reported, followed by CleanForLogout, and
 * returned as a failed result. Subclasses supply OnUserCreated, which runs once the user client id
 * has been stored.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Synchronization;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.User
{
    /// <summary>
    /// 新規会員登録ロジックです。
    /// </summary>
    public abstract class UserCreation
    {
        #region Login

        /// <summary>
        /// 新規ユーザー作成の同期が完了したアプリケーション状態を取得します。
        /// </summary>
        public async Task<LogicResult> CreateNewUserAsync()
        {
            // These are declared outside the try so the problem report can include whatever ids
            // were obtained. They stay null if the API call itself failed.
            UserId? userId = null;
            UserClientId? userClientId = null;
            try
            {
                // 新規 User 作成とその結果に対する Initialization.Clear()
                var deviceInfo = GarvivikApplication.Current.GetDeviceInfo();
                var userCreateRequest = new CreateUserRequest
                {
                    DeviceType = deviceInfo.DeviceType,
                    DeviceAttribute = deviceInfo.DeviceAttribute,
                    DeviceName = deviceInfo.DeviceName,
                    OS = deviceInfo.OS,
                    OSVersion = deviceInfo.OSVersion,
                    AppVersion = GarvivikApplication.Current.Version.VersionString,
                };
                var response = await new GarvivikApiClient(null)
                    .UserAuthentication
                    .CreateUserAsync(userCreateRequest);
                // The response supplies the user and client ids, plus the initial server objects
                // applied below.
                userId = response.User.UserId;
                userClientId = response.UserClient.UserClientId;

                // User モデルに対応した Realm データを作成して保存
                using (var db = DbRepositories.UserWithTransaction())
                {
                    // The user and client rows go in first, and then each object list is applied
                    // through its receptor with the new user id, all inside one transaction.
                    // SyncMulti skips lists that are null or empty, while the two single-object
                    // preferences go straight to their receptors.
                    CreateUserData(db, response.User);
                    CreateUserClientData(db, response.UserClient, userId.Value);

                    var uid = response.User.UserId;
                    SyncMulti(response.Diarybooks, new DiarybookResponseReceptor(uid, db));
                    SyncMulti(response.NoteFolders, new NoteFolderResponseReceptor(uid, db));
                    SyncMulti(response.Notebooks, new NotebookResponseReceptor(uid, db));
                    SyncMulti(response.ProjectFolders, new ProjectFolderResponseReceptor(uid, db));
                    SyncMulti(response.Projects, new ProjectResponseReceptor(uid, db));
                    SyncMulti(response.Calendars, new CalendarResponseReceptor(uid, db));
                    SyncMulti(response.CalendarLabelDefinitions, new CalendarLabelDefinitionResponseReceptor(uid, db));
                    SyncMulti(response.CalendarSets, new CalendarSetResponseReceptor(uid, db));
                    SyncMulti(response.CalendarSetItemPositions, new CalendarSetItemPositionResponseReceptor(uid, db));
                    new UserPreferenceResponseReceptor(uid, db).UpdateBySyncResponse(response.UserPreference);
                    SyncMulti(response.UserDefaultCalendarLabelDefinitionPreferences, new UserDefaultCalendarLabelDefinitionPreferenceResponseReceptor(uid, db));
                    new UserAppPreferenceResponseReceptor(uid, db).UpdateBySyncResponse(response.UserAppPreference);
                    SyncMulti(response.DailyReminderPreferences, new DailyReminderPreferenceResponseReceptor(uid, db));
                    SyncMulti(response.UserSpecialObjectReferences, new UserSpecialObjectReferenceResponseReceptor(uid, db));

                    // Nothing written above is completed unless every receptor finishes without
                    // throwing.
                    db.CompleteTransaction();
                }

                // UserClientId を設定
                PreferencesStorage.SetUserClientId(GarvivikApplication.Current.PreferencesStorage, userClientId.Value);

                // 会員登録直後は 前回起動時 = 今回起動時 として扱う
                OnUserCreated(response.User, response.UserClient);
                GarvivikApplication.Current.VolatileStorage.SetLastAppVersion(GarvivikApplication.Current.Version);
                GarvivikApplication.Current.VolatileStorage.SetUpdatedAppVersion(GarvivikApplication.Current.Version);

                // サーバに未送信の更新を行う
                var authenticationProvider = new AdHocUserAuthenticationProvider(userId.Value, userClientId.Value, response.UserClient.ClientAuthenticationToken);
                IOutboundSynchronizationResult result = await new OutboundSynchronizer(authenticationProvider).RunAsync(OutboundSyncType.CreateUser);
                // A failed sync is turned into an exception so it follows the same catch path,
                // with its logging, reporting and cleanup.
                if (!result.IsSucceeded)
                {
                    throw new InvalidOperationException("Outbound 同期に失敗しました。", result.Exception);
                }

                // サーバに未送信の更新が正常にできたので、Preference だけは Realm を飛ばして直接保存する
                await result.UpdateStatesAsync(OutboundResultCategory.PreferenceStorage);

                // 会員登録時は、会員登録画面では自動的に port reload が行われないため、明示的に行う
                GarvivikApplication.Current.Initialization.ClearInitializationResult();
                await GarvivikApplication.Current.Initialization.InitializeUserAsync(authenticationProvider);
                await GarvivikApplication.Current.Initialization.InitializeCalendar(authenticationProvider);
                await GarvivikApplication.Current.Initialization.CalendarInitialized;

                return LogicResult.Success();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ProblemReport.Send(ProblemReportCategory.CreateNewUser, "新規会員登録に失敗", userId, userClientId, ex);
                GarvivikApplication.Current.CleanForLogout(); // 中途半端な状態になる可能性があるのである程度ログアウト状態に戻す。
                return LogicResult.FromException(ex);
            }
        }

        /// <summary>
        /// ログイン処理を試行し、ログインに成功した場合はユーザ情報をデータベースに保存します。
        /// </summary>
        /// <remarks>
        /// ログイン処理が成功して本メソッドの返値が <see cref="LogicResultCategory.Success"/> となったあと、
        /// 呼び出し元では UI を更新する必要があります。
        /// </remarks>
        public async Task<LogicResult> LoginAsync(string screenNameOrEmailAddress, Garvivik.Shared.Password password)
        {
            UserId? userId = null;
            UserClientId? userClientId = null;
            try
            {
                var deviceInfo = GarvivikApplication.Current.GetDeviceInfo();
                var loginRequest = new LoginRequest
                {
                    ScreenNameOrEmailAddress = screenNameOrEmailAddress,
                    Password = password,
                    DeviceType = deviceInfo.DeviceType,
                    DeviceAttribute = deviceInfo.DeviceAttribute,
                    DeviceName = deviceInfo.DeviceName,
                    OS = deviceInfo.OS,
                    OSVersion = deviceInfo.OSVersion,
                    AppVersion = GarvivikApplication.Current.Version.VersionString,
                };
                // ConfigureAwait(false) lets the rest of this method, including database writes
                // and initialization, continue without returning to the captured context.
                var res = await new GarvivikApiClient(null)
                    .UserAuthentication
                    .LoginAsync(loginRequest)
                    .ConfigureAwait(false);
                userId = res.User.UserId;
                userClientId = res.UserClient.UserClientId;

                using (var db = DbRepositories.UserWithTransaction())
                {
                    // Login writes only the user and user client rows; unlike registration, it
                    // applies no synced object lists here.
                    ApplyLoginResponseToDatabase(res, db);

                    db.CompleteTransaction();
                }

                // サーバに未送信の更新を行う
                var authenticationProvider = new AdHocUserAuthenticationProvider(userId.Value, userClientId.Value, res.UserClient.ClientAuthenticationToken);
                IOutboundSynchronizationResult result = await new OutboundSynchronizer(authenticationProvider).RunAsync(OutboundSyncType.Login);
                if (!result.IsSucceeded)
                {
                    throw new InvalidOperationException("Outbound 同期に失敗しました。", result.Exception);
                }

                // サーバに未送信の更新が正常にできたので、Preference だけは Realm を飛ばして直接保存する
                ApplyLoginResponseToPreference(res);
                await result.UpdateStatesAsync(OutboundResultCategory.PreferenceStorage);

                // # Notes
                //   アプリケーションの Initialization をやり直す
                //   このあとには SignInView -> ToDoView の画面遷移 が発生する
                GarvivikApplication.Current.Initialization.ClearInitializationResult();
                await GarvivikApplication.Current.Initialization.InitializeUserAsync(authenticationProvider);
                await GarvivikApplication.Current.Initialization.InitializeCalendar(authenticationProvider);
                await GarvivikApplication.Current.Initialization.CalendarInitialized;

                // The event records whether the identifier contained an @ character.
                GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new Login(screenNameOrEmailAddress.Contains("@")));
                return LogicResult.Success();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Only an API exception whose ErrorCode is exactly "InvalidAuth" skips the report;
                // every other exception is reported.
                if (!(ex is GarvivikApiException leex && leex.ErrorCode == "InvalidAuth")) // パスワードの間違いや、ユーザー名の存在しないことは障害報告しない
                {
                    ProblemReport.Send(ProblemReportCategory.Login, "ログインに失敗", userId, userClientId, ex);
                }
                GarvivikApplication.Current.CleanForLogout(); // 中途半端な状態になる可能性があるのである程度ログアウト状態に戻す。
                return LogicResult.FromException(ex);
            }
        }

        /// <summary>
        /// Inserts the user and user client rows into the given repository. The caller owns the
        /// transaction and must complete it.
        /// </summary>
        public void ApplyLoginResponseToDatabase(LoginResponse response, IUserRepository db)
        {
            CreateUserData(db, response.User);
            CreateUserClientData(db, response.UserClient, response.User.UserId);
        }

        #endregion

        #region ShareLogin

        /// <summary>
        /// Needs no database access. It stores the client id, calls OnUserCreated, and sets both
        /// the last and the updated app version to the current version.
        /// </summary>
        public void ApplyLoginResponseToPreference(LoginResponse response)
        {
            // UserClientId を設定
            var userClientId = response.UserClient.UserClientId;
            PreferencesStorage.SetUserClientId(GarvivikApplication.Current.PreferencesStorage, userClientId);

            // 会員登録・ログイン直後は 前回起動時 = 今回起動時 として扱う
            OnUserCreated(response.User, response.UserClient);
            GarvivikApplication.Current.VolatileStorage.SetLastAppVersion(GarvivikApplication.Current.Version);
            GarvivikApplication.Current.VolatileStorage.SetUpdatedAppVersion(GarvivikApplication.Current.Version);
        }

        #endregion

        #region For Login, CreateNewUser

        /// <summary>
        /// Called with the server's user and client responses once the user client id has been
        /// saved to preferences.
        /// </summary>
        protected abstract void OnUserCreated(Garvivik.Shared.Responses.Synchronization.UserResponse userResponse, Garvivik.Shared.Responses.Synchronization.UserClientResponse userClientResponse);

        private static void CreateUserData(IUserRepository db, UserResponse response)
        {
            // Inserts a single user row. The id is converted to its stored form, the client
            // timestamps are converted with RealmConvert, and the deletion time is left at
            // default.
            var userId = UserId.UnsafeGetValue(response.UserId);
            db.Insert(new UserRealmObjectV1
            {
                UserId = userId,
                EmailAddress = response.EmailAddress,
                ScreenName = response.ScreenName,
                Name = response.Name,
                RegistrationType = (int)response.RegistrationType,
                IsAdHidden = response.IsAdHidden,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(response.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(response.ClientUpdatedAt),
                ClientDeletedAt = default,
            });
        }

        /// <summary>
        /// Inserts a user client row holding the authentication token converted to a string and no
        /// push token. A client preference row filled from DefaultValues is inserted alongside it,
        /// sharing the same id and timestamps.
        /// </summary>
        private static void CreateUserClientData(IUserRepository db, UserClientResponse response, UserId userId)
        {
            var userClientId = UserClientId.UnsafeGetValue(response.UserClientId);
            db.Insert(new UserClientRealmObjectV1
            {
                UserClientId = userClientId,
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
                ClientDeletedAt = default,
                SynchronizationState = 255,
            });

            db.Insert(new UserClientPreferenceRealmObjectV1
            {
                UserClientId = UserClientId.UnsafeGetValue(response.UserClientId),
                ThemeId = ThemeId.UnsafeGetValue(DefaultValues.UserClientPreference.ThemeId),
                AnnouncementEnabled = DefaultValues.UserClientPreference.AnnouncementEnabled,
                PromotionEnabled = DefaultValues.UserClientPreference.PromotionEnabled,
                PasscodeEnabled = DefaultValues.UserClientPreference.PasscodeEnabled,
                CalendarBandSize = (int)DefaultValues.UserClientPreference.CalendarBandSize,
                Attributes = (int)DefaultValues.UserClientPreference.Attributes,
                BiometricLockStatus = (int)DefaultValues.UserClientPreference.BiometricLockStatus,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(response.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(response.ClientUpdatedAt),
                ClientDeletedAt = default,
                SynchronizationState = 255,
            });
        }

        /// <summary>
        /// Applies each response through the receptor and drops null results. For example, three
        /// responses where the receptor returns null for one give a two-element array. A null or
        /// empty input returns an empty array without calling the receptor; the callers in this
        /// class ignore the result.
        /// </summary>
        private static TData[] SyncMulti<TResponse, TData>(TResponse[] res, SyncResponseReceptorBase<TResponse, TData> receptor)
            where TResponse : SynchronizationResponseBase
            where TData : UserDataObjectBase
        {
            if (res is null || res.IsEmpty())
            {
                return Array.Empty<TData>();
            }
            return res
                .Select(x => receptor.UpdateBySyncResponse(x))
                .WhereNotNull()
                .ToArray();
        }

        #endregion
    }
}
