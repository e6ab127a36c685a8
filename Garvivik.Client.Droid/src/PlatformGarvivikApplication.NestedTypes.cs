/*
 * Android-specific helpers nested in the application class. Initialization work is wrapped so it
 * runs on the thread pool and only logs its failures. One copy of the database file is backed up
 * per schema version. Dialog types show server directives, announcements and update prompts. A
 * broadcast receiver resets the calendar when the UTC offset changes. A MessagePack-backed master
 * data cache maps each master response type to its own file, loads all files in parallel and
 * writes them one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Serialization.MasterData;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Infrastructures;
using static Garvivik.Client.Logics.Procedures.Common.Announcement;
using static Garvivik.Client.Logics.Procedures.Common.VersionControl;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Responses;
using MessagePack;
using Mio;
using Mio.Destructive;
using PlatformTask = System.Threading.Tasks.Task;

namespace Garvivik.Client.Droid
{
    public partial class PlatformGarvivikApplication : GarvivikApplication
    {
        /// <summary>
        /// Runs the action on the thread pool and logs any exception it throws as a warning instead
        /// of letting it escape, so the returned task does not fault because of the action's
        /// failure.
        /// </summary>
        internal static PlatformTask SafeInitializeOnWorkThread(Action action)
        {
            return PlatformTask.Run(() =>
            {
                try { action(); }
                catch (Exception ex) { Logger.Warn(Logger.StringifyException("投機的初期化で例外が発生しました。", ex)); }
            });
        }

        /// <summary>
        /// Async overload: it awaits the returned task inside the try, so exceptions thrown after
        /// the first await are caught and logged too, not only ones thrown synchronously by the
        /// delegate.
        /// </summary>
        internal static PlatformTask SafeInitializeOnWorkThread(Func<PlatformTask> action)
        {
            return PlatformTask.Run(async () =>
            {
                // ConfigureAwait(false) keeps the continuation on the pool rather than returning
                // to a captured context.
                try { await action().ConfigureAwait(false); }
                catch (Exception ex) { Logger.Warn(Logger.StringifyException("投機的初期化で例外が発生しました。", ex)); }
            });
        }

        /// <summary>
        /// Collects crash reports; when the set is not empty it awaits a switch to the main thread,
        /// and the report object is disposed only after that await finishes.
        /// </summary>
        internal static async Task TryReportCrashesAsync()
        {
            using (var report = await CrashReport.ReportAsync().ConfigureAwait(false))
            {
                if (!report.Reports.IsEmpty())
                {
                    await UIDispatcher.OnMainThread();
                }
            }
        }
        
        /// <summary>
        /// Copies sourcePath to the per-version backup file at most once: an existing file for this
        /// schema version is kept as is and is never refreshed.
        /// </summary>
        private static void TryCreateLastVersionBackup(in ulong schemaVersion, [NotNull] FilePath sourcePath)
        {
            DestructiveFilePath latestBackupFile = GetSchemaLatestBackupFile(sourcePath, schemaVersion);

            if (latestBackupFile.Exists())
            {
                Logger.Info($"既にスキーマバージョン {schemaVersion} に対する最終バックアップが存在したため、バックアップを行いませんでした。");
                return;
            }

            // Clears every entry in the backup directory, including backups for other schema
            // versions, before copying. Failures are swallowed so the copy is still attempted.
            try { latestBackupFile.Parent.DeleteEntriesSafely(); } catch { /* ignored */ }

            try
            {
                sourcePath.CopyTo(latestBackupFile);
                Logger.Info($"スキーマバージョン {schemaVersion} に対する最終バックアップを {latestBackupFile.FullName} に作成しました。");
            }
            catch (Exception ex)
            {
                // A failed copy is reported as a database initialization problem rather than
                // rethrown, so the caller keeps going without a backup.
                ProblemReport.Send(ProblemReportCategory.DatabaseInitialization, $"スキーマバージョン {schemaVersion} の最終バックアップに失敗しました。", e: ex);

                // Removes any partial copy; otherwise the Exists check above would treat the
                // broken file as a finished backup and skip every later attempt for this version.
                try { latestBackupFile.Delete(); } catch {/* ignored */}
            }
        }

        /// <summary>
        /// Builds "SchemaLatestBackup/schema_{version}_latest.backup" beside the source file, e.g.
        /// version 7 gives schema_7_latest.backup. EnsureCreated means even a lookup creates the
        /// directory.
        /// </summary>
        internal static DestructiveFilePath GetSchemaLatestBackupFile([NotNull] FilePath sourcePath, in ulong schemaVersion)
        {
            return sourcePath.Parent.ChildDirectory("SchemaLatestBackup").EnsureCreated().ChildFile($"schema_{schemaVersion}_latest.backup").AsDestructive();
        }
        
        /// <summary>
        /// アプリケーションのアップデートに失敗したことを表す例外。
        /// </summary>
        public class ApplicationUpdateException : Exception
        {
            public ApplicationUpdateException(string message) : base(message) { }
            public ApplicationUpdateException(string message, Exception innerException) : base(message, innerException) { }
        }

        public class ServerDirectiveAlertDialog : OkOnlyDialog
        {
            public static ServerDirectiveAlertDialog Create(Context context, string title, string message)
            {
                // Cancelable, so the user can dismiss it without pressing OK.
                return Create<ServerDirectiveAlertDialog, Result>(title, message, context.GetString(Resource.String.generic_ok), cancelable: true);
            }

            public class Result : AnonymousResult { }
        }

        /// <summary>The server's notice that the user is logged out; closing it logs out and restarts the app (GarvivikActivityBase).</summary>
        public class ServerDirectiveForceLogoutDialog : OkOnlyDialog
        {
            public static ServerDirectiveForceLogoutDialog Create(Context context, string title, string message)
            {
                return Create<ServerDirectiveForceLogoutDialog, Result>(title, message, context.GetString(Resource.String.generic_ok), cancelable: true);
            }

            public class Result : AnonymousResult { }
        }

        public class ServerDirectiveChangeEmailAddressDialog : OkCancelDialog
        {
            public static ServerDirectiveChangeEmailAddressDialog Create(Context context, string title, string message)
            {
                // The positive button uses the to-settings label; null is passed as the second
                // button text.
                return Create<ServerDirectiveChangeEmailAddressDialog, Result>(title, message, context.GetString(Resource.String.generic_to_setting), null);
            }

            public class Result : AnonymousResult { }
        }

        public class ServerDirectiveChangePasswordDialog : OkOnlyDialog
        {
            public static ServerDirectiveChangePasswordDialog Create(Context context, string title, string message)
            {
                // Single-button dialog whose only button uses the to-settings label; it is
                // cancelable, unlike the force-update dialog.
                return Create<ServerDirectiveChangePasswordDialog, Result>(title, message, context.GetString(Resource.String.generic_to_setting), cancelable: true);
            }

            public class Result : AnonymousResult { }
        }
        
        /// <summary>
        /// Android用お知らせのアラートダイアログ。
        /// </summary>
        public class OkOnlyAnnouncementDialog : OkOnlyDialog<OkOnlyAnnouncementDialog.Parameters>
        {
            public static OkOnlyAnnouncementDialog Create(ShowAlert payload)
            {
                // The link for the button travels in Parameters alongside the dialog, separate
                // from title, body and button text.
                return Create<OkOnlyAnnouncementDialog, Result>(new Parameters { PositiveButtonHref = payload.PositiveButtonHref }, payload.Title, payload.Body, payload.PositiveButtonText, cancelable: true);
            }
            
            /// <summary>
            /// The integer Key attributes fix the MessagePack layout, so renumbering or reusing a
            /// key changes how existing serialized parameters are read.
            /// </summary>
            [MessagePackObject]
            public class Parameters
            {
                [Key(0)]
                public string PositiveButtonHref { get; set; }
            }

            public class Result : AnonymousResult { }
        }
        
        /// <summary>
        /// Android用お知らせの確認ダイアログ。
        /// </summary>
        public class OkCancelAnnouncementDialog : OkCancelDialog<OkCancelAnnouncementDialog.Parameters>
        {
            public static OkCancelAnnouncementDialog Create(ShowAlert payload)
            {
                // Carries both hrefs so each button can act on its own link; title, body and both
                // button texts come straight from the payload.
                return Create<OkCancelAnnouncementDialog, Result>(new Parameters { PositiveButtonHref = payload.PositiveButtonHref, NegativeButtonHref = payload.NegativeButtonHref }, payload.Title, payload.Body, payload.PositiveButtonText, payload.NegativeButtonText);
            }
            
            [MessagePackObject]
            public class Parameters
            {
                [Key(0)]
                public string PositiveButtonHref { get; set; }
                
                [Key(1)]
                public string NegativeButtonHref { get; set; }
            }

            public class Result : AnonymousResult { }
        }

        private class VersionControlSettings : PlatformSettingsBase
        {
            /// <summary>
            /// Plain string concatenation, so StaticAssetsEndpoint needs a trailing slash for the
            /// relative path to join correctly.
            /// </summary>
            public override string Endpoint { get => PlatformGarvivikApplication.Current.StaticAssetsEndpoint + "VersionControl/google-play.v1.json"; }
        }

        public class VersionControlSuggestUpdateDialog : OkCancelDialog<string>
        {
            public static VersionControlSuggestUpdateDialog Create(Context context, string title, string message, string url)
            {
                // The update URL is the dialog's parameter, so it is carried by the dialog itself.
                return Create<VersionControlSuggestUpdateDialog, Result>(url, title, message, context.GetString(Resource.String.version_control_update), context.GetString(Resource.String.generic_cancel));
            }

            public class Result : AnonymousResult { }
        }

        public class VersionControlForceUpdateDialog : OkOnlyDialog<string>
        {
            public static VersionControlForceUpdateDialog Create(Context context, string title, string message, string url)
            {
                // Not cancelable: the only way out of the dialog is the update button.
                return Create<VersionControlForceUpdateDialog, Result>(url, title, message, context.GetString(Resource.String.version_control_update), cancelable: false);
            }

            public class Result : AnonymousResult { }
        }

        private class TimeZoneUpdater : BroadcastReceiver
        {
            private readonly PlatformGarvivikApplication _application;

            public TimeZoneUpdater(PlatformGarvivikApplication application)
            {
                _application = application;
            }

            /// <summary>
            /// Refreshes the clock's UTC offset and resets the calendar only when the offset really
            /// changed and the calendar has already started; otherwise it returns early.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                // UpdateUtcOffset returns the new and the previous offset together, which lets the
                // receiver compare them without keeping its own copy.
                var (newUtcOffset, oldUtcOffset) = _application.Clock.UpdateUtcOffset();

                if (newUtcOffset == oldUtcOffset)
                    return;

                if (!_application.HasCalendarStarted)
                    return;

                _application.Calendar.Reset();
            }
        }

        private partial class MasterCache : IMasterCache
        {
            private readonly DirectoryPath _masterDirectory;
            private readonly IReadOnlyDictionary<Type, FilePath> _fileNamesByType;
            /// <summary>
            /// Optional parent profiler session; when it is null, the child sessions below are null
            /// too and using on them does nothing.
            /// </summary>
            private readonly IProfilerSession _initializeProfilerSession;

            public MasterCache([NotNull] GarvivikDirectories garvivikDirectories, IProfilerSession initializeProfilerSession)
            {
                _initializeProfilerSession = initializeProfilerSession;
                // All cache files live in one directory named after the class under the persistent
                // cache, so DeleteCache can remove them in one call.
                _masterDirectory = garvivikDirectories.PersistentCache.ChildDirectory(nameof(MasterCache));
                // Single source of the type-to-file mapping: load, save and GetSize all look files
                // up here by typeof(TResponse), so a master type with no entry makes the indexer
                // throw KeyNotFoundException.
                _fileNamesByType = new Dictionary<Type, FilePath>
                {
                    { typeof(PlanMasterResponse), _masterDirectory.ChildFile("PlanMaster.mpac") },
                    { typeof(PlanFeatureMapMasterResponse), _masterDirectory.ChildFile("PlanFeatureMapMaster.mpac") },
                    { typeof(AdDisplayRatioMasterResponse), _masterDirectory.ChildFile("AdDisplayRatioMaster.mpac") },
                    { typeof(ReadOnlyCalendarMasterResponse), _masterDirectory.ChildFile("ReadOnlyCalendarMaster.mpac") },
                    { typeof(ReadOnlyScheduleMasterResponse), _masterDirectory.ChildFile("ReadOnlyScheduleMaster.mpac") },
                    { typeof(StampSetContentMasterResponse), _masterDirectory.ChildFile("StampSetContentMaster.mpac") },
                    { typeof(PredefinedContentUriMasterResponse), _masterDirectory.ChildFile("PredefinedContentUriMaster.mpac") },
                    { typeof(MasterNotificationFeedMasterResponse), _masterDirectory.ChildFile("MasterNotificationFeedMaster.mpac") },
                    { typeof(StampMasterResponse), _masterDirectory.ChildFile("StampMaster.mpac") },
                    { typeof(StampSetMasterResponse), _masterDirectory.ChildFile("StampSetMaster.mpac") },
                    { typeof(ThemeMasterResponse), _masterDirectory.ChildFile("ThemeMaster.mpac") },
                };
            }
            
            public async Task<MasterDataResponse> LoadCacheOrNullAsync()
            {
                using var session = _initializeProfilerSession?.CreateChildSession($"{nameof(MasterCache)}.Load", ProfilerCategory.Logics);

                // A missing directory or any missing file makes the whole cache count as absent
                // (null), so a partly present cache is never returned.
                if (!_masterDirectory.Exists())
                    return null;

                if (_fileNamesByType.Values.Any(x => !x.Exists()))
                    return null;

                var response = new MasterDataResponse();

                // The eleven loads run in parallel; each task writes a different property of
                // response, so they never share a field. WhenAll rethrows if any load fails.
                await PlatformTask.WhenAll(
                    PlatformTask.Run(async () => response.Plans = await LoadCacheAsync<PlanMasterResponse, PlanMasterMessagePackObject>(x => x.ToResponse()).ConfigureAwait(false)),
                    PlatformTask.Run(async () => response.PlanFeatureMaps = await LoadCacheAsync<PlanFeatureMapMasterResponse, PlanFeatureMapMasterMessagePackObject>(x => x.ToResponse()).ConfigureAwait(false)),
                    PlatformTask.Run(async () => response.AdDisplayRatios = await LoadCacheAsync<AdDisplayRatioMasterResponse, AdDisplayRatioMasterMessagePackObject>(x => x.ToResponse()).ConfigureAwait(false)),
                    PlatformTask.Run(async () => response.ReadOnlyCalendars = await LoadCacheAsync<ReadOnlyCalendarMasterResponse, ReadOnlyCalendarMasterMessagePackObject>(x => x.ToResponse())),
                    PlatformTask.Run(async () => response.ReadOnlySchedules = await LoadCacheAsync<ReadOnlyScheduleMasterResponse, ReadOnlyScheduleMasterMessagePackObject>(x => x.ToResponse())),
                    PlatformTask.Run(async () => response.StampSetContents = await LoadCacheAsync<StampSetContentMasterResponse, StampSetContentMasterMessagePackObject>(x => x.ToResponse())),
                    PlatformTask.Run(async () => response.PredefinedContentUris = await LoadCacheAsync<PredefinedContentUriMasterResponse, PredefinedContentUriMasterMessagePackObject>(x => x.ToResponse())),
                    PlatformTask.Run(async () => response.MasterNotificationFeeds = await LoadCacheAsync<MasterNotificationFeedMasterResponse, MasterNotificationFeedMasterMessagePackObject>(x => x.ToResponse())),
                    PlatformTask.Run(async () => response.Stamps = await LoadCacheAsync<StampMasterResponse, StampMasterMessagePackObject>(x => x.ToResponse())),
                    PlatformTask.Run(async () => response.StampSets = await LoadCacheAsync<StampSetMasterResponse, StampSetMasterMessagePackObject>(x => x.ToResponse())),
                    PlatformTask.Run(async () => response.Themes = await LoadCacheAsync<ThemeMasterResponse, ThemeMasterMessagePackObject>(x => x.ToResponse())));

                return response;
            }

            public async Task SaveCacheAsync(MasterDataResponse master)
            {
                // The directory must exist before the file writes; after DeleteCache this
                // recreates it.
                _masterDirectory.EnsureCreated();

                // Writes go one type at a time; if one fails, the files already written keep their
                // new contents and the rest keep their old ones.
                await SaveCacheAsync(master.Plans, x => PlanMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.PlanFeatureMaps, x => PlanFeatureMapMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.AdDisplayRatios, x => AdDisplayRatioMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.ReadOnlyCalendars, x => ReadOnlyCalendarMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.ReadOnlySchedules, x => ReadOnlyScheduleMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.StampSetContents, x => StampSetContentMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.PredefinedContentUris, x => PredefinedContentUriMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.MasterNotificationFeeds, x => MasterNotificationFeedMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.Stamps, x => StampMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.StampSets, x => StampSetMasterMessagePackObject.Create(x)).ConfigureAwait(false);
                await SaveCacheAsync(master.Themes, x => ThemeMasterMessagePackObject.Create(x)).ConfigureAwait(false);
            }

            public ByteSize GetSize()
            {
                // Sums the sizes of all mapped files, starting from zero; e.g. files of 100, 200
                // and 50 bytes give 350 bytes.
                return _fileNamesByType.Values.Select(x => new ByteSize(x.GetSize64())).Aggregate(new ByteSize(0), (x, y) => x + y);
            }
            
            public void DeleteCache()
            {
                // Deletes the whole cache directory, so the next LoadCacheOrNullAsync returns null
                // at the directory check.
                _masterDirectory.AsDestructive().DeleteAll();
            }
            
            /// <summary>
            /// Reads the file mapped to TResponse, deserializes it as an array of MessagePack
            /// objects and converts each one to a response.
            /// </summary>
            private async Task<TResponse[]> LoadCacheAsync<TResponse, TMessagePackObject>([NotNull] Func<TMessagePackObject, TResponse> converter)
            {
                using var session = _initializeProfilerSession?.CreateChildSession(typeof(TResponse).Name, ProfilerCategory.Logics);

                var type = typeof(TResponse);
                FilePath filePath = _fileNamesByType[type];
                // The file content is read fully into memory before it is deserialized.
                TMessagePackObject[] messagePackObjects = MasterDataSerializer.Deserialize<TMessagePackObject[]>(await filePath.AsDestructive().ReadContentsAsync());
                // If deserialization yields null, the method returns null instead of an empty
                // array.
                return messagePackObjects?.Select(messagePackObject => converter(messagePackObject)).ToArray();
            }

            private async Task SaveCacheAsync<TResponse, TMessagePackObject>(TResponse[] responses, Func<TResponse, TMessagePackObject> converter)
            {
                var type = typeof(TResponse);
                FilePath filePath = _fileNamesByType[type];
                // A null responses array is not skipped; null is passed straight to the
                // serializer.
                await filePath.AsDestructive().WriteAsync(MasterDataSerializer.Serialize(responses?.Select(x => converter(x)).ToArray())).ConfigureAwait(false);
            }
        }
    }
}
