/*
 * Moves a v1 Android installation's data into the current app through a server-side migration, and
 * publishes its progress and status as reactive properties. RunMigration finishes at once when the
 * stored user client already exists in the local database; otherwise it starts RunMigrationCore on
 * a background task. RunMigrationCore asks the server to prepare, copies the v1 database and
 * preferences into a working directory, uploads them, and polls until the server is done. It then
 * fetches the result and hands it to ApplyMigrationResult, which writes it locally and logs the
 * user in. Failures go through ReportError, which sets an Error status and sends a diagnostic
 * report; success goes through OnCompleted, which removes the v1 files.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests.Migration.Android;
using Garvivik.Shared.Responses.Migration.Android;
using Garvivik.Shared.Serialization;
using Garvivik.Shared.Serialization.Lz4;
using Mio;
using Mio.Destructive;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Android;
using static Android.App.Application;

namespace Garvivik.Client.Droid.Migration.FromV1
{
    public class Migrator : IMigrator
    {
        /// <summary>
        /// With a 3-second interval and a 30-minute expiry, one session gets at most about 600
        /// polls, fewer once request time is counted.
        /// </summary>
        private static readonly TimeSpan _pollingInterval = TimeSpan.FromSeconds(3);
        private static readonly TimeSpan _pollingExpiry = TimeSpan.FromMinutes(30);

        private readonly ReactiveProperty<MigrationProgress> _progress = new ReactiveProperty<MigrationProgress>(MigrationProgress.Zero);
        private readonly ReactiveProperty<MigrationStatus> _status = new ReactiveProperty<MigrationStatus>(new MigrationStatus.Initial());
        private readonly DestructiveDirectoryPath _workingDirectory = Locations.WorkingDirectory.AsDestructive();
        /// <summary>
        /// Set by OnProgress to the last phase reached, so an error report can say how far the run
        /// got.
        /// </summary>
        private AndroidV1ToV4MigrationPhase _passedPhase;
        private bool _isProcessing;
        /// <summary>
        /// Stays null until the server result has been parsed, so earlier error reports carry no
        /// user ids.
        /// </summary>
        private UserId? _userId;
        private UserClientId? _userClientId;
        /// <summary>
        /// Filled only when applying the result fails, then copied into the Error status so the
        /// user can make an inquiry.
        /// </summary>
        private string _emailAddress;

        public IReadOnlyReactiveProperty<MigrationProgress> Progress => _progress;
        public IReadOnlyReactiveProperty<MigrationStatus> Status => _status;

        public bool RunMigration()
        {
            // A second call while a run is in progress returns false and leaves the current run
            // untouched.
            if (_isProcessing)
            {
                Logger.Warn("Migration が同時実行されました。");
                return false;
            }

            _isProcessing = true;

            if (IsMigrationCompleted())
            {
                Logger.Info("既にデータ移行を完了済みです。");
                // The || short-circuits: if the user context is already initialized, no
                // reinitialization happens and loggedIn is true. Otherwise ReinitializeAsync is
                // waited on synchronously and its result becomes loggedIn.
                OnCompleted(GarvivikApplication.Current.HasUserContextInitialized || PlatformGarvivikApplication.Current.ReinitializeAsync(true).GetAwaiter().GetResult());
                _isProcessing = false;
                return true;
            }

            // The directory is created and then emptied, so files left by an earlier run cannot
            // mix with the new copies.
            _workingDirectory.EnsureCreated();
            _workingDirectory.DeleteEntries();

            // RunMigration returns true without waiting, so the outcome is seen only through
            // Status and Progress. The continuation runs however RunMigrationCore ends, so the
            // working directory is always removed and the flag cleared.
            Task.Run(RunMigrationCore).ContinueWith(_ =>
            {
                _workingDirectory.Delete();
                _isProcessing = false;
            }).Forget();

            return true;
        }

        private async Task RunMigrationCore()
        {
            // A failure in the prepare request or in the database check below is reported as
            // needing a network fix, and nothing has been copied yet.
            var api = new GarvivikApiClient().V1ToV4Migration;

            // データ移行事前処理を依頼する。
            // The server answers with the guide page shown while the migration runs.
            try
            {
                var prepare = await api.PrepareAsync(new AndroidV1ToV4MigrationPreparationRequest
                {
                    DeviceAttribute = PlatformGarvivikApplication.Current.GetDeviceAttribute(),
                });

                Logger.Info($"データ移行の処理前段階が完了しました: {prepare.GuidePageUrl}");
                OnStatusChanged(new MigrationStatus.Started(prepare.GuidePageUrl));
                OnProgress(AndroidV1ToV4MigrationPhase.Started);

                // Without a v1 database there is nothing to migrate. In that case the v1 files are
                // removed and the run completes without logging in.
                if (!Locations.OriginalDatabaseFiles.Exists)
                {
                    Logger.Info("データ移行は不要です。");

                    try
                    {

                        // 処理を抜ける前に、
                        // v1 関連のファイル等を削除する。
                        Cleanup();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception, "v1 関連のファイルの掃除に失敗しました。");
                    }

                    OnCompleted(loggedIn: false);
                    return;
                }
            }
            catch (Exception exception)
            {
                ReportError(MigrationUserAction.RetryAfterNetworkSetup, exception, "データ移行事前処理の依頼に失敗しました。");
                return;
            }

            // 少し待ってもらう。
            await Task.Delay(TimeSpan.FromSeconds(3));

            // データ移行を行う前に、端末内のファイルのコピーを作っておく。
            // 安全に移行できるように、処理が終わるまで端末内データに手を加えることなく、コピーの操作だけする。
            DatabaseFiles copiedDatabaseFiles = null;
            // This is surely assigned after the try block because the catch always returns.
            DestructiveFilePath copiedSharedPreferences;
            var workingDatabasesDirectory = _workingDirectory.ChildDirectory("databases");
            var workingSharedPreferencesDirectory = _workingDirectory.ChildDirectory("shared_prefs");
            try
            {
                copiedDatabaseFiles = Locations.OriginalDatabaseFiles.CopyTo(workingDatabasesDirectory.EnsureCreated());
                copiedSharedPreferences = Locations.OriginalSharedPreferencesFile.CopyToDirectory(workingSharedPreferencesDirectory.EnsureCreated());
            }
            catch (Exception exception)
            {
                // 安全のため、移行は行わず処理を抜ける。

                copiedDatabaseFiles?.Delete();
                // copiedSharedPreferences may not be assigned yet here, so its path is rebuilt
                // from the original file name inside the working directory.
                workingSharedPreferencesDirectory.ChildFile(Locations.OriginalSharedPreferencesFile.Name).AsDestructive().Delete();

                ReportError(MigrationUserAction.RetryAfterStorageSetup, exception, "データ移行のためのファイルのコピーに失敗しました。");
                return;
            }

            OnProgress(AndroidV1ToV4MigrationPhase.DatabaseFileCopied);

            // ここから先で失敗したら、同セッションを再開できなくなるため、
            // 再度、移行処理を行なってもらうために、事前処理要求からの処理を走り直す。
            string sessionId;
            try
            {
                // The copied database files go up as a zip beside the client and the v1
                // preferences, in one multipart request.
                var invokeContent = new AndroidV1ToV4MigrationInvokeContent
                {
                    Client = PlatformGarvivikApplication.Current.GetDeviceInfo().ToRequest(),
                    SharedPreferences = SharedPreferencesBridge.GetAllValues(System.IO.Path.GetFileNameWithoutExtension(Locations.OriginalSharedPreferencesFile.Name)),
                };
                // The request has two parts: the serialized invoke content in "content", and the
                // zipped database copies in "databases" as databases.zip.
                var request = new MultipartFormDataContent
                {
                    { new StringContent(Serializer.Serialize(invokeContent)), "content" },
                    { new ByteArrayContent(copiedDatabaseFiles.Archive()), "databases", "databases.zip" },
                };
                OnProgress(AndroidV1ToV4MigrationPhase.ContentPackaged);

                var inv = await api.InvokeAsync(request);
                Logger.Info($"データ移行 invoke が完了しました: {inv.SessionId}");
                sessionId = inv.SessionId;
                // The session id is stored so that later polls, error reports and the Error status
                // can find it.
                MigrationSession.SetId(sessionId);
                OnProgress(AndroidV1ToV4MigrationPhase.Requested);
                OnStatusChanged(new MigrationStatus.Running());

                // This loop polls until the server reports Completed, waiting the polling interval
                // between polls; a session older than the polling expiry ends the loop with a
                // TimeoutException.
                while (true)
                {
                    Logger.Info($"データ移行ポーリングを行います: {sessionId}");

                    var content = await api.PollStatusAsync(new AndroidV1ToV4MigrationPollingRequest
                    {
                        SessionId = sessionId,
                    });
                    Logger.Info($"データ移行ポーリングが完了しました: {content.Status}, {sessionId}");

                    if (content.Status == AndroidV1ToV4MigrationServerStatus.Completed)
                    {
                        break;
                    }

                    // This is checked only after a poll that did not report Completed, so a
                    // session that completes on its last allowed poll still succeeds.
                    if (MigrationSession.GetElapsedTime() > _pollingExpiry)
                    {
                        throw new TimeoutException();
                    }

                    try
                    {
                        Logger.Info($"次のポーリングまで少し待ちます: {_pollingInterval}");
                        await Task.Delay(_pollingInterval);
                    }
                    catch (TaskCanceledException)
                    {
                        // A canceled delay is absorbed; the loop yields the thread and polls again
                        // without waiting.
                        Thread.Yield();
                    }
                }
            }
            catch (Exception exception)
            {
                // The report goes out while the copies still exist. The copies are deleted
                // afterwards, and the v1 originals stay untouched so a new run can start over.
                ReportError(MigrationUserAction.RetryAfterServerRecovery, exception, "データ移行ポーリングのいずれかの処理に失敗しました。（1）");

                // 安全のため、移行は行わず処理を抜ける。

                copiedDatabaseFiles.Delete();
                copiedSharedPreferences.Delete();

                return;
            }

            OnProgress(AndroidV1ToV4MigrationPhase.CompletedOnServer);
            OnStatusChanged(new MigrationStatus.Finishing());

            try
            {
                // 共通移行処理を実行する。
                // 途中で失敗すると、ローカルに残っている失敗データを消しつつ、サーバー側のデータが残ってしまう。
                AndroidV1ToV4MigrationGetResultResponse result;
                // The request is unauthenticated because the user is not logged in until the
                // result has been applied.
                result = await api.GetResultAsync(new AndroidV1ToV4MigrationGetResultRequest { SessionId = sessionId });

                Logger.Info("データ移行結果を取得しました。");
                OnProgress(AndroidV1ToV4MigrationPhase.Received);
                // The result payload is an LZ4-compressed string, which is decompressed and then
                // deserialized.
                var resultContent = Serializer.Deserialize<AndroidV1ToV4MigrationGetResultContent>(Lz4Helper.DecompressToString(result.Content));
                // The ids are kept before the result is applied, so a failure while applying still
                // reports which user and client were involved.
                _userId = resultContent.Login.User.UserId;
                _userClientId = resultContent.Login.UserClient.UserClientId;
                await ApplyMigrationResult(resultContent);
                OnProgress(AndroidV1ToV4MigrationPhase.Loggedin);

                try
                {
                    // 処理を抜ける前に、
                    // v1 関連のファイル等を削除する。
                    Cleanup();
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "v1 関連のファイルの掃除に失敗しました。");
                }

                OnCompleted(loggedIn: true);
            }
            catch (Exception exception)
            {
                // The email address is fetched before ReportError so that the Error status built
                // there includes it. If the fetch fails, it stays null.
                _emailAddress = await GetEmailAddressAsync(sessionId);
                ReportError(MigrationUserAction.Inquiry, exception, "データ移行ポーリングのいずれかの処理に失敗しました。（2）");
                return;
            }
        }

        /// <summary>
        /// Writes the login, sync data and preferences in one database transaction, and only then
        /// initializes the user and calendar with the client token from the result. Any failure
        /// inside the try logs the user out and rethrows, so RunMigrationCore reports it with the
        /// Inquiry action.
        /// </summary>
        private static async Task ApplyMigrationResult(AndroidV1ToV4MigrationGetResultContent content)
        {
            Logger.Info("サーバー側のデータ移行結果を適用します。");

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            var userId = content.Login.User.UserId;
            var userClientId = content.Login.UserClient.UserClientId;
            var sync = new OutboundSynchronizationResult();

            var sy = content.Sync;
            var uc = GarvivikApplication.Current.CreateUserCreation();

            bool requireUploadAttachmentFile;
            AdHocUserAuthenticationProvider authenticationProvider;
            try
            {
                using (var repository = DbRepositories.FromV1MigratorWithTransaction())
                {
                    uc.ApplyLoginResponseToDatabase(content.Login, repository);

                    Logger.Info($"データ移行結果に基づいてログイン (のようなものを) しました: {userId}, {userClientId}");

                    OutboundSynchronizer.ApplySyncResponse(sy, repository, userId, sync);
                    Logger.Info("データ移行結果に基づいて Outbound 同期を実行しました。");

                    var ucp = repository.GetUserClientPreferenceById(userClientId);
                    ucp.AnnouncementEnabled = content.AnnouncementEnabled;
                    ucp.PasscodeEnabled = !string.IsNullOrEmpty(content.Passcode);
                    ucp.CalendarBandSize = content.CalendarBandSize;
                    ucp.ClientUpdatedAt = now;
                    repository.Update(ucp);

                    // The passcode goes into preferences storage only when the transaction
                    // completes, so a rollback does not leave a passcode behind. PasscodeEnabled
                    // follows the same value: null or empty disables it.
                    if (content.Passcode is { } passcode)
                        repository.RegisterAfterCompleteTransactionAction(() =>
                        {
                            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.Passcode, passcode);
                        });

                    var drp = repository.GetDailyReminderPreferenceByUserId(userId);
                    // A null reminder value disables the reminder and sets the default margin. For
                    // example, a value of 15 turns the reminder on with a 15-minute margin.
                    drp.IsEnabled = content.DailyReminderPreference.HasValue;
                    drp.MarginMinutes = content.DailyReminderPreference ?? DefaultValues.DailyReminderPreference.MarginMinutes;
                    repository.Update(drp);

                    // The result is kept until after initialization, because the upload needs the
                    // authentication provider created below.
                    requireUploadAttachmentFile = new UnuploadedAttachmentFileReceptor(userId)
                            .UpdateByResponse(content.UnuploadedAttachmentFileSets, repository, now);

                    repository.CompleteTransaction();

                    // Login preferences are applied only after the database transaction has
                    // completed.
                    uc.ApplyLoginResponseToPreference(content.Login);

                    Logger.Info("固有マイグレ結果を適用しました。");
                }

                // The earlier initialization result is cleared first, so the user and calendar are
                // initialized again for the user who just migrated.
                GarvivikApplication.Current.Initialization.ClearInitializationResult();

                authenticationProvider = new AdHocUserAuthenticationProvider(userId, userClientId, content.Login.UserClient.ClientAuthenticationToken);

                await GarvivikApplication.Current.Initialization.InitializeUserAsync(authenticationProvider);
                await GarvivikApplication.Current.Initialization.InitializeCalendar(authenticationProvider, syncOnLaunched: true);
                // Waits until calendar initialization has actually finished before the method goes
                // on.
                await GarvivikApplication.Current.Initialization.CalendarInitialized;

                new Miscellaneous().VisitNewVersionAnnouncement();
            }
            catch (Exception)
            {
                GarvivikApplication.Current.CleanForLogout();
                throw;
            }

            // The attachment upload starts only after initialization has succeeded. It is not
            // awaited, so the migration completes without waiting for it.
            if (requireUploadAttachmentFile)
            {
                Logger.Info("未アップロードの添付画像をアップロードします (非同期)。");

                GarvivikApplication.Current.AttachmentFileOperator.RequestAndRunUploadAsync
                (
                    authenticationProvider,
                    CancellationToken.None
                )
                .Forget();
            }

            Logger.Info("データ移行結果が適用されました。");
        }

        /// <summary>
        /// アプリケーションの現在のバージョンは、既にデータ移行処理を完了しているかどうかを確認する。
        /// </summary>

        private static bool IsMigrationCompleted()
        {
            // Without a stored user client id, the migration always counts as not done, and the
            // local database is not opened.
            var prefUserClientId = PreferencesStorage.GetUserClientId(GarvivikApplication.Current.PreferencesStorage);

            if (prefUserClientId == null)
            {
                return false;
            }

            using (var repository = DbRepositories.UserContext())
            {
                var userClients = repository.GetUserClients(ignoreDeleted: true);

                // Deleted user clients are left out, so a stored id that matches only a deleted
                // client counts as not migrated.
                return userClients.Any(x => x.UserClientId == prefUserClientId);
            }
        }

        /// <summary>
        /// Logs the failure with the caller's location, sends a report in the background, and sets
        /// the Error status at once without waiting for the send.
        /// </summary>
        private void ReportError(MigrationUserAction userAction, Exception exception, string message, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            Logger.Error(exception, message, callerFilePath, callerMemberName, callerLineNumber);
            Logger.FlushLog();

            var api = new GarvivikApiClient().V1ToV4Migration;

            var error = new AndroidV1ToV4MigrationErrorContent()
            {
                UserId = _userId,
                UserClientId = _userClientId,

                PassedPhase = _passedPhase,
                NextUserAction = userAction.ToString(),
                SessionId = MigrationSession.GetId(),
                Exception = exception.ToString(),
            };

            // Each optional piece is filled inside Safe. If one fails, that field stays unset and
            // the others are still collected.
            Safe(error, x => x.Client = PlatformGarvivikApplication.Current.GetDeviceInfo().ToRequest());
            // The report carries the original v1 files, not the working copies, because a failed
            // step may already have deleted the copies.
            Safe(error, x => x.DatabaseFiles = Locations.OriginalDatabaseFiles.Archive());
            Safe(error, x => x.SharedPreferencesFile = SharedPreferencesBridge.ArchiveFile(Locations.OriginalSharedPreferencesFile));
            Safe(error, x => x.Log = Logger.GetCurrentBytes());

            // Lists every file under the used directories that exist, with its full path, size,
            // creation time and last-write time.
            Safe(error, x => x.Files = Locations.UsedDirectories
                .Where(y => y.Exists())
                .SelectMany(y => y.EnumerateAllFiles("*"))
                .Select(y => y.AsDestructive())
                .Select(y => new AndroidV1FileInfo
                {
                    Fullpath = y.FullName,
                    Size = new FileSize((long)y.GetSize()),
                    CreatedAt = new JstClientDateTime(y.GetCreationTime()),
                    UpdatedAt = new JstClientDateTime(y.GetLastWriteTime()),
                })
                .ToArray());

            // Swallows every exception, so collecting diagnostics can never stop the error from
            // being reported.
            void Safe(AndroidV1ToV4MigrationErrorContent request, Action<AndroidV1ToV4MigrationErrorContent> action)
            {
                try
                {
                    action(request);
                }
                catch
                {
                }
            }

            // The send can fail only into the log. The outer ReportError has already moved on,
            // because the call below is not awaited.
            async Task ReportError(AndroidV1ToV4MigrationErrorContent error)
            {
                try
                {
                    var json = Serializer.Serialize(error);
                    var content = Lz4Helper.Compress(json);
                    var request = new AndroidV1ToV4MigrationErrorRequest { Content = content };
                    await api.ReportErrorAsync(request);
                }
                catch (Exception exception2)
                {
                    Logger.Error(exception2, "データ移行エラーの送信に失敗しました。");
                }
            }

            ReportError(error).Forget();

            OnError(userAction);
        }

        private void OnProgress(AndroidV1ToV4MigrationPhase phase)
        {
            Logger.Info($"データ移行の進捗: {phase}");

            // The phase is recorded before the progress value is published.
            _passedPhase = phase;
            _progress.Value = new MigrationProgress(phase);
        }

        private void OnError(MigrationUserAction userAction)
        {
            // The email address is null unless GetEmailAddressAsync has run and succeeded.
            var status = new MigrationStatus.Error(userAction, _userId, _userClientId, _emailAddress, null, MigrationSession.GetId());

            OnStatusChanged(status);
        }

        private void OnCompleted(bool loggedIn)
        {
            Logger.Info($"データ移行に成功しました。");

            // Cleanup is wrapped here because its first steps run outside its own per-step guard.
            // A cleanup failure therefore never prevents the Completed status.
            try
            {
                // 処理を抜ける前に、
                // v1 関連のファイル等を削除する。
                Cleanup();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "v1 関連のファイルの掃除に失敗しました。");
            }

            OnProgress(AndroidV1ToV4MigrationPhase.Completed);

            OnStatusChanged(new MigrationStatus.Completed(loggedIn));
        }

        private void OnStatusChanged(MigrationStatus status)
        {
            _status.Value = status;
        }

        private static async Task<string> GetEmailAddressAsync(string sessionId)
        {
            var api = new GarvivikApiClient().V1ToV4Migration;

            var content = new AndroidV1ToV4MigrationGetEmailAddressRequest
            {
                SessionId = sessionId,
            };

            try
            {
                var response = await api.GetEmailAddressAsync(content);
                return response.EmailAddress;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "データ移行問い合わせのためのメールアドレスは取得できませんでした。");
                return null;
            }
        }

        /// <summary>
        /// On Android versions before API 26 (O), notification channels do not exist, so there is
        /// nothing to delete.
        /// </summary>
        private void DeleteObsoleteNotificationChannels()
        {
            // API レベル 26.0 未満なら、バックグラウンド動作通知チャンネルを削除しない。
            if(Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
                return;

            var manager = (Android.App.NotificationManager)Context.GetSystemService(Android.Content.Context.NotificationService)!;
            // The channels are indexed by Id, so each channel below is deleted only if it is
            // present.
            var channels = ((IEnumerable<Android.App.NotificationChannel>)manager.NotificationChannels).ToDistinctedDictionary(x => x.Id);

            if (channels.ContainsKey("general"))
            {
                manager.DeleteNotificationChannel("general");
            }

            // String Res から参照するとエラー (参照ごとにワーニングが出る) になるため、直接 "" で指定する
            if (channels.ContainsKey("background_operation"))
            {
                manager.DeleteNotificationChannel("background_operation");
            }
        }

        /// <summary>
        /// Deletes the stored migration session, then tries each v1 location in turn. Each step
        /// runs inside Safe, so a failure is logged with its description and the remaining steps
        /// still run.
        /// </summary>
        public void Cleanup()
        {
            MigrationSession.Delete();

            var directories = Locations.UsedDirectories;

            foreach (var directory in directories)
            {
                Safe(directory.Name, () =>
                {
                    // Each used directory is cleaned through Locations and then deleted as a
                    // whole.
                    Locations.Clean(directory);
                    directory.AsDestructive().DeleteAll();
                });
            }

            Safe("UserDefaults", () =>
                SharedPreferencesBridge.Cleanup());

            Safe("Database", () =>
                Locations.OriginalDatabaseFiles.Delete());

            void Safe(string description, Action action)
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, $"v1 クリーンアップで '{description}' の削除に失敗しました。");
                }
            }
        }
    }
}
