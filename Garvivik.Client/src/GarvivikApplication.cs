/*
 * Abstract application base that platform subclasses complete through its abstract members. It
 * holds the process-wide Current instance and lazily creates and caches shared services such as
 * the calendar, package manager and user context. When the application is disposed, it disposes
 * whichever of those were created. It also wipes local user data on logout and packs files chosen
 * by the platform into a zip for problem reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Interop;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Introduction;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Logics.Procedures.User;
using Garvivik.Client.Notifications;
using Garvivik.Client.Packaging;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Mio.Destructive;

namespace Garvivik.Client
{
    public abstract partial class GarvivikApplication : IGarvivikApplication, IDisposable, IGarvivikApplicationInitialization
    {
        /// <summary>
        /// Set only through the Current setter, which disposes the previous instance first.
        /// </summary>
        [DisallowNull] private static IGarvivikApplication _current;

        public static IGarvivikApplication Current
        {
            get => _current;
            [param: DisallowNull]
            protected set
            {
                // Replacing the current application disposes the old one, so code still holding a
                // reference to it holds a disposed instance.
                _current?.Dispose();
                _current = value;
            }
        }

        /// <summary>
        /// Parses against the platform of Current, so Current must already be set; returns null
        /// when parsing fails.
        /// </summary>
        public static AppVersion? TryCreateVersion(string versionString)
        {
            if (!AppVersion.TryParse(Current.Version.Platform, versionString, out AppVersion version))
            {
                return null;
            }
            return version;
        }

        protected CompositeDisposable LifetimeDisposable { get; } = new CompositeDisposable();

        private string _apiEndpoint;
        private CustomSchedulers _schedulers;
        private ClockProvider _clock;
        private volatile PackageManager _packageManager;
        private GarvivikNotification _garvivikNotification;
        private GarvivikTheme _theme;
        private ExternalCalendarService _externalCalendarService;
        private CalendarItemFocus _calendarItemFocus;
        private AttachmentFileOperator _attachmentFileOperator;
        private PlanCollection _plans;
        private UpdateNotification _updateNotification;
        private ApplicationUpdater _applicationUpdater;
        private volatile Calendar _calendar;
        private readonly object _lockObject = new object();
        private Action _onLaunched = () =>
        {
            // First handler in the launch chain. When ReportLaunchCompleted runs, it records
            // Current's version as the last app version before any handler added later runs.
            Current.VolatileStorage.SetLastAppVersion(Current.Version);
        };

        protected GarvivikApplication(IProfilerSession initializeProfilerSession)
        {
            InitializeProfilerSession = initializeProfilerSession;
        }

        /// <summary>
        /// 各プラットフォーム向けのイベントディスパッチをバックグラウンドスレッドで実施したい場合は overridable に
        /// </summary>
        protected abstract IScheduler CreateMainThreadScheduler();

        protected abstract void OnCalendarItemSourceManagerInitialized(CalendarItemSourceManager calendarItemSourceManager);

        protected abstract void ShutdownCore();

        public abstract AppVersion Version { get; }

        public string ApiEndpoint
        {
            get
            {
                // Taken from the client default once and reused after that.
                if (_apiEndpoint is not null) return _apiEndpoint;
                _apiEndpoint = GarvivikApiClient.DefaultApiEndpoint;
                return _apiEndpoint;
            }
        }

        public string StaticAssetsEndpoint => Environment.GetEnvironmentVariable("GARVIVIK_STATIC_ASSETS_ENDPOINT") ?? "https://public-static.example/";

        /// <summary>
        /// The main thread scheduler is requested from the subclass only on first access.
        /// </summary>
        public CustomSchedulers Schedulers => _schedulers ?? (_schedulers = new CustomSchedulers(CreateMainThreadScheduler()));

        public ClockProvider Clock => _clock ?? (_clock = new ClockProvider());

        public IGarvivikApplicationInitialization Initialization => this;

        public PackageManager PackageManager
        {
            get
            {
                // Double-checked: a volatile read outside the lock, then a recheck inside it, so
                // concurrent first callers still create only one PackageManager.
                if (_packageManager is not null) return _packageManager;
                lock (_lockObject)
                {
                    if (_packageManager is not null) return _packageManager;
                    _packageManager = new PackageManager();
                }
                return _packageManager;
            }
        }

        public abstract StaticRepositories Repositories { get; }

        public GarvivikNotification GarvivikNotification => _garvivikNotification ?? (_garvivikNotification = new GarvivikNotification());

        public GarvivikTheme Theme => _theme ?? (_theme = new GarvivikTheme());

        public ExternalCalendarService ExternalCalendarService => _externalCalendarService ?? (_externalCalendarService = new ExternalCalendarService());

        public abstract IAnalyticsTracker AnalyticsTracker { get; }

        public abstract IMetricsCollector MetricsCollector { get; }

        public abstract Notifications.ISystemNotifier SystemNotifier { get; }

        public abstract IPreferencesStorage PreferencesStorage { get; }

        public abstract IVolatileStorage VolatileStorage { get; }

        public abstract GarvivikDirectories Directories { get; }

        public abstract ICommerceService CommerceService { get; }

        /// <summary>
        /// Reads the default calendar set id from preferences. When none is stored, it takes the id
        /// from UserContext, creating the context if needed, and stores it so later instances use
        /// the same id. The id is computed outside the lock and the instance is created inside it
        /// after a recheck, so only one Calendar is kept, and the Initialized handler is attached
        /// to that one.
        /// </summary>
        public Calendar Calendar
        {
            get
            {
                if (_calendar is not null) return _calendar;

                using IProfilerSession session = Profiler.Instance.CreateSession("CreateCalendarInstance");
                long? delaultCalendarSetIdInPreference = session.Profile("DefaultCalendarSetIdFromPreference", () => PreferencesStorage.GetInt64(Infrastructures.PreferencesStorage.Key.DefaultCalendarSetId));
                ClientCalendarSetId defaultCalendarSetId;
                // value is bound only when the stored Int64 is non-null; otherwise the id comes
                // from UserContext.
                if (!(delaultCalendarSetIdInPreference is { } value))
                {
                    defaultCalendarSetId = session.Profile("DefaultCalendarSetIdFromUserContext", () => UserContext.SpecialObjectIds.DefaultCalendarSetId);
                    session.Profile("SetDefaultCalendarSetId", () => PreferencesStorage.Set(Infrastructures.PreferencesStorage.Key.DefaultCalendarSetId, ClientCalendarSetId.UnsafeGetValue(defaultCalendarSetId)));
                }
                else
                {
                    defaultCalendarSetId = new(value);
                }

                lock (_lockObject)
                {
                    if (_calendar is not null) return _calendar;

                    _calendar = session.Profile("CreateInstance", () => new Calendar(defaultCalendarSetId, session));
                    session.Profile("RegisterInitializedAction", () => _calendar.CalendarSetItems.Initialized += OnCalendarItemSourceManagerInitialized);
                }
                return _calendar;
            }
        }

        public CalendarItemFocus CalendarItemFocus => _calendarItemFocus ?? (_calendarItemFocus = new CalendarItemFocus());

        public AttachmentFileOperator AttachmentFileOperator => _attachmentFileOperator ?? (_attachmentFileOperator = new AttachmentFileOperator());

        public PlanCollection Plans => _plans ?? (_plans = new PlanCollection());

        public UpdateNotification UpdateNotification => _updateNotification ?? (_updateNotification = new UpdateNotification());

        public ApplicationUpdater ApplicationUpdater => _applicationUpdater ?? (_applicationUpdater = new ApplicationUpdater());

        public abstract DeviceInfo GetDeviceInfo();

        /// <summary>
        /// ユーザー情報や各種キャッシュを破棄する必要を感じない場合は空メソッドでも構いません。
        /// </summary>
        protected abstract void CleanForLogoutCore();

        protected abstract IEnumerable<(string physicalPath, string logicalPath)> CreateApplicationDataArchiveForReportCore();

        protected IUserContext UserContextCache { get; set; }

        protected IProfilerSession InitializeProfilerSession { get; }

        public IUserContext UserContext
        {
            get
            {
                // Created on first read, so reading UserContext alone initializes it;
                // HasUserContextInitialized tests for it without creating it.
                return UserContextCache ?? (UserContextCache = new DefaultUserContext(InitializeProfilerSession));
            }
        }

        public bool HasUserContextInitialized => UserContextCache != null;

        public bool HasUserInitialized { get; private set; }

        /// <summary>
        /// False when the calendar has not been created yet, and checking does not create it.
        /// </summary>
        public bool HasCalendarStarted
        {
            get { return _calendar?.HasStarted == true; }
        }

        /// <summary>
        /// Same lazy creation as the UserContext getter, for callers that only need the side
        /// effect.
        /// </summary>
        public void EnsureUserContextInitialized()
        {
            if (UserContextCache != null) return;
            DefaultUserContext defaultUserContext = new DefaultUserContext(InitializeProfilerSession);
            UserContextCache = defaultUserContext;
        }

        /// <summary>
        /// After this, the next UserContext read builds a fresh context.
        /// </summary>
        public void ClearUserContext()
        {
            UserContextCache?.Dispose();
            UserContextCache = null;
        }

        /// <summary>
        /// Drops the user context, then erases every preference except the view hints and resets
        /// the visited version. It then clears the outbox, temp and persistent caches, and the
        /// cache except the two named folders, before deleting the database. A failed database
        /// delete is logged and does not stop CleanForLogoutCore.
        /// </summary>
        public void CleanForLogout()
        {
            Logger.Info("クライアントのデータは初期化されます。");

            ClearUserContext();

            PreferencesStorage.RemoveAll(x => x != Infrastructures.PreferencesStorage.Key.HintShownOnViews);

            // この設定はログイン時に行われるが、ログアウトするときにもクリアしておく。
            PreferencesStorage.Set(Infrastructures.PreferencesStorage.Key.LastVisitedAppVersion, Version.VersionString);

            Directories.Outbox.DeleteEntriesSafely();
            Directories.Temp.DeleteEntriesSafely();
            Directories.PersistentCache.DeleteEntriesSafely();
            Directories.Cache.DeleteEntriesSafely(excludedDirectories: new HashSet<string> { "Snapshots", "fsCachedData" });

            try
            {
                Directories.DeleteDatabase(Directories.GetCurrentDatabase(this));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"ユーザー情報の削除に失敗しました。");
            }

            CleanForLogoutCore();

            Logger.Info("クライアントのデータは初期化されました。");
        }

        /// <summary>
        /// バックグラウンド時はアプリが中断されてしまうと実装側でその後のキャンセル処理を行えず、ネットワークを占有し続ける状態になってしまうので、
        /// 両プラットフォームの実装で RunBackgroundTaskAsync が開始されたタイミングで制限時間内にキャンセルされるタイマーを実装しています。
        /// </summary>
        public static TimeSpan NetworkBackgroundTaskEstimatedTimeToCancel { get; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// タスクスケジューラなど OS によって制御されているスレッドは制御が返ってきた時にキャンセルされている場合があることに注意
        /// </summary>
        public abstract Task RunBackgroundTaskAsync(string name, Func<CancellationToken, Task> action, TimeSpan estimatedTimeToCancel = default);

        /// <summary>
        /// True once ReportLaunchCompleted has swapped the handler chain to null.
        /// </summary>
        public bool IsLaunched => _onLaunched is null;

        /// <summary>
        /// UI スレッドで実行する必要から外してある
        /// </summary>
        public virtual void ReportBackgroundNetworkActivityState(bool inProgress)
        {
        }

        /// <summary>
        /// Builds the zip in memory with leaveOpen true, so outputStream survives disposal of the
        /// archive. The archive writes its contents when disposed, which is why ToArray comes after
        /// the using block. A file that cannot be read is dropped from the archive and logged, and
        /// the remaining files are still added.
        /// </summary>
        public async Task<byte[]> CreateApplicationDataArchiveForReportAsync()
        {
            // 上流で tail している分を渡す都合上、こちらでログを書き出しておく。
            Logger.FlushLog();

            using MemoryStream outputStream = new MemoryStream();
            using (ZipArchive archiver = new ZipArchive(outputStream, ZipArchiveMode.Update, true))
            {
                var entries = CreateApplicationDataArchiveForReportCore();
                foreach ((string physicalFilePath, string logicalFilePath) in entries)
                {
                    var entry = archiver.CreateEntry(logicalFilePath);
                    try
                    {
                        using var entryStream = entry.Open();
                        using var fileStream = new FileStream(physicalFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                        await fileStream.CopyToAsync(entryStream);
                    }
                    catch (Exception e)
                    {
                        // 失敗した場合は一旦エントリーを削除する。
                        entry.Delete();
                        Logger.Warn($"Failed to add file '{physicalFilePath}' to archive: {e}");
                    }
                }
            }
            return outputStream.ToArray();
        }

        void IGarvivikApplication.Shutdown()
        {
            ShutdownCore();
        }

        /// <summary>
        /// Runs throwAction on a thread pool thread, where the caller does not catch its exception.
        /// In .NET an unhandled exception on a pool thread ends the process.
        /// </summary>
        public virtual void AbortWithException(Action throwAction)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                throwAction();
            });
        }

        /// <summary>
        /// Virtual, so a platform can supply its own updater for a calendar.
        /// </summary>
        public virtual CalendarUpdater CreateCalendarUpdater(Calendar calendar) => new CalendarUpdater(calendar);

        public abstract UserClientId GetValidUserClientId();

        public abstract UserCreation CreateUserCreation();

        public abstract UserClientEdit CreateUserClientEdit();

        public abstract IOnboarding CreateOnboarding();

        #region Lifecycle

        /// <summary>
        /// Disposes the lifetime container, then each cached service that was actually created; the
        /// null checks skip any that were never accessed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            LifetimeDisposable.Dispose();
            _clock?.Dispose();
            _garvivikNotification?.Dispose();
            _theme?.Dispose();
            _externalCalendarService?.Dispose();
            UserContextCache?.Dispose();
            _calendar?.Dispose();
            _calendarItemFocus?.Dispose();
            _attachmentFileOperator?.Dispose();
            _plans?.Dispose();
            _updateNotification?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
