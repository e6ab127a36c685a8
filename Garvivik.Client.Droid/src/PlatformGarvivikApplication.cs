/*
 * Builds the Android application object and adapts the shared application base class to the
 * platform. Two static creation paths, one for a normal launch and one for a worker, share a
 * single cached creation task under a lock. InitializeApplication copies the prebuilt parts from
 * InitialArgs into fields and then starts repository setup, the HTTP client factory, the
 * preparation task and the startup-state task side by side. InitializeOncePreparation waits for
 * object ids, directories and repositories before it starts the master cache load, loads the
 * built-in packages and registers the time zone receiver. Many services are created lazily on
 * first read and kept in nullable fields, and Dispose releases several of them only if they exist.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Firebase.Perf;
using Java.IO;
using JetBrains.Annotations;
using Garvivik.Client.Data.Repositories;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Billing;
using Garvivik.Client.Droid.Geography;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Droid.Logics;
using Garvivik.Client.Droid.Migration.FromV1;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Droid.Packaging;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Tracking;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.Theme;
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Logics.Procedures.Introduction;
using Garvivik.Client.Logics.Procedures.User;
using Garvivik.Client.Notifications;
using Garvivik.Client.Packaging;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Linq;
using Mio;
using Nito.AsyncEx;
using Application = Android.App.Application;

namespace Garvivik.Client.Droid
{
	public partial class PlatformGarvivikApplication : GarvivikApplication
	{
		/// <summary>
		/// Assigned from InitialArgs in InitializeApplication, so it stays null until that runs.
		/// </summary>
		Task<UserData>? _databaseInitializationTask;
		/// <summary>
		/// Started in InitializeApplication on the thread pool, so the startup state is computed
		/// alongside preparation rather than after it.
		/// </summary>
		Task<StartupState>? _startupStateTask;
		/// <summary>
		/// Repositories reads this field and _repositoryFactory, so both must be assigned before
		/// Repositories is first read.
		/// </summary>
		MasterCacheOperator? _masterCacheOperator;
		DefaultDbRepositoryFactory? _repositoryFactory;
		StaticRepositories? _repositories;
		IPreferencesStorage? _preferencesStorage;
		StartupPerformanceTracer? _startupPerformanceTracer;
		PlatformNotifier? _platformNotifier;
		PlatformVolatileStorage? _platformVolatileStorage;
		BackupStorage? _backupStorage;
		GarvivikDirectories? _directories;
		PlatformCommerceService? _commerceService;
		CalendarProviderCalendarService? _calendarProviderCalendarService;
		MapApplication? _mapApplication;
		ThemeProvider? _themeProvider;
		/// <summary>
		/// Created with the instance, so InitializeApplication can hand it the preparation task
		/// without a null check.
		/// </summary>
		readonly ApplicationPreparation _preparation = new ApplicationPreparation();
		readonly CurrentActivityObserver _activityObserver = new CurrentActivityObserver();
		readonly PlatformInitializers _platformInitializersInstance = new PlatformInitializers();
		TimeZoneUpdater? _timeZoneUpdater;
		/// <summary>
		/// Set only inside InitializeOncePreparation, after the directory and repository waits, so
		/// it is null until then.
		/// </summary>
		Task? _masterUpdateTask;
		/// <summary>
		/// Caches the package version name so Version queries the package manager only once.
		/// </summary>
		string? _packageVersion;
		GarvivikNotificationObserver? _notificationObserver;
		AntiMultiOperation? _antiMultiOperation;
		/// <summary>
		/// Analytics and metrics arrive as tasks, and the AnalyticsTracker and MetricsCollector
		/// properties block on Result until those tasks finish.
		/// </summary>
		Task<FirebaseAnalyticsTracker>? _analyticsTracker;
		Task<IMetricsCollector>? _metricsCollector;
		Intent? _mainLauncherIntent;
		Task? _calendarCreationTask;
		Task<Intent>? _mainTabActivityIntentTask;
		Migrator? _migrator;

		public new static PlatformGarvivikApplication Current => (PlatformGarvivikApplication)GarvivikApplication.Current;

		/// <summary>
		/// Built on first read from the master cache operator and repository factory.
		/// InitializeApplication forces this first read inside a profiled run so later callers find
		/// it built.
		/// </summary>
		public override StaticRepositories Repositories => _repositories ?? (_repositories = new StaticRepositories(_masterCacheOperator, _repositoryFactory));

		/// <summary>
		/// Result blocks the caller until the tracker task ends and rethrows a fault wrapped in an
		/// AggregateException. The task is only set in InitializeApplication, so this must not be
		/// read before then.
		/// </summary>
		public override IAnalyticsTracker AnalyticsTracker => _analyticsTracker.Result;

		public override IMetricsCollector MetricsCollector => _metricsCollector.Result;

		protected override StartupPerformanceTracer StartupPerformanceTracer => _startupPerformanceTracer ?? (_startupPerformanceTracer = new FirebaseStartupPerformanceTracer());

		static Task<PlatformGarvivikApplication>? _creationTask;

		const string __TAG = nameof(PlatformGarvivikApplication);

		public override AppVersion Version
		{
			get
			{
				// The version name is looked up once with no package flags, but every read still
				// builds a new AppVersion tagged as Android.
				if (_packageVersion == null)
				{
					var context = Application.Context;
					_packageVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
				}

				return new AppVersion(DeviceTypes.Android, _packageVersion);
			}
		}

		public override ISystemNotifier SystemNotifier
		{
			get
			{
				// The notifier is created and initialized on the first read only, and later reads
				// return that same instance.
				if (_platformNotifier != null)
					return _platformNotifier;

				_platformNotifier = new PlatformNotifier();
				_platformNotifier.Initialize();
				return _platformNotifier;
			}
		}

		public override IPreferencesStorage PreferencesStorage => _preferencesStorage ?? (_preferencesStorage = new PlatformPreferencesStorage(Application.Context));

		public PlatformVolatileStorage PlatformVolatileStorage => _platformVolatileStorage ?? (_platformVolatileStorage = new PlatformVolatileStorage(Application.Context));

		public override IVolatileStorage VolatileStorage => PlatformVolatileStorage;

		public BackupStorage BackupStorage => _backupStorage ?? (_backupStorage = new BackupStorage(Application.Context));

		/// <summary>
		/// The field is assigned only in InitializeApplication, so a read before that returns null
		/// despite the null-forgiving operator.
		/// </summary>
		public override GarvivikDirectories Directories => _directories!;

		public PlatformCommerceService PlatformCommerceService => _commerceService ?? (_commerceService = new PlatformCommerceService());

		public override ICommerceService CommerceService => PlatformCommerceService;

		/// <summary>
		/// Created with the application context on first read, and Dispose releases it only if it
		/// was created.
		/// </summary>
		[CanBeNull]
		public CalendarProviderCalendarService? CalendarProviderCalendarService
			=> _calendarProviderCalendarService ?? (_calendarProviderCalendarService = new CalendarProviderCalendarService(Application.Context));

		public IReadOnlyReactiveProperty<Activity?> CurrentActivity => _activityObserver.Current;

		public GarvivikNotificationObserver NotificationObserver => _notificationObserver ?? (_notificationObserver = new GarvivikNotificationObserver());

		public MapApplication MapApplication => _mapApplication ?? (_mapApplication = MapApplication.Create());

		public AntiMultiOperation AntiMultiOperation => _antiMultiOperation ?? (_antiMultiOperation = new AntiMultiOperation());

		public ThemeProvider ThemeProvider => _themeProvider ?? (_themeProvider = new ThemeProvider());

		public bool SuspendSyncOnApplicationSwitch { get; set; }

		public IProfilerSession? TimeToFirstViewProfilerSession { get; set; }

		public bool FromNormalRun { get; private set; }

		public bool SuspendPasscodeLockOnApplicationSwitch { get; set; }

		public ReviewRequestTimingDetector ReviewRequestTimingDetector { get; } = new ReviewRequestTimingDetector();

		/// <summary>
		/// The constructor is private, so instances come only from the static creation paths. It
		/// hooks the crash and unobserved-task handlers in one profiled step, and each removal is
		/// queued into LifetimeDisposable so that disposing it unhooks them.
		/// </summary>
		PlatformGarvivikApplication([CanBeNull] IProfilerSession initializeProfilerSession)
			: base(initializeProfilerSession)
		{
			using var session = InitializeProfilerSession?.CreateChildSession("PlatformGarvivikApplication.ctor", ProfilerCategory.Logics);
			session.Profile("SetHandler", () =>
				{
					void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
					{
						// Flatten merges nested AggregateExceptions into one level. When the event
						// carries no exception, a NullReferenceException is logged in its place so
						// the log call still receives an exception.
						Logger.Warn(Logger.StringifyException("Task 内で発生した未監視の例外が検出されました。", e.Exception?.Flatten() ?? (Exception)new NullReferenceException()));
					}

					TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
					LifetimeDisposable.Add(Disposable.Create(() => TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException));

					void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs args)
					{
						var exceptionObject = args.ExceptionObject;
						// UnhandledException can carry any object, so a payload that is not an
						// Exception is replaced with a NotSupportedException before it is passed
						// to Logger.Fatal.
						var ex = exceptionObject as Exception ?? new NotSupportedException("未処理の例外をスローしようとしたオブジェクトは Exception 型ではありません。");
						Logger.Fatal(ex, "未処理の例外が検出されました。");
					}

					AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
					LifetimeDisposable.Add(Disposable.Create(() => AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException));

					// Crash reporting: a fault is collected for the next start's ReportError; an unobserved task fault is rethrown to reach it.
					TaskScheduler.UnobservedTaskException += OnTaskScheduler_UnobservedTaskException;
					LifetimeDisposable.Add(Disposable.Create(() => TaskScheduler.UnobservedTaskException -= OnTaskScheduler_UnobservedTaskException));
					AppDomain.CurrentDomain.UnhandledException += OnAppDomain_UnhandledException;
					LifetimeDisposable.Add(Disposable.Create(() => AppDomain.CurrentDomain.UnhandledException -= OnAppDomain_UnhandledException));
				});
		}

		[NotNull]
		static GarvivikDirectories CreateGarvivikDirectories([NotNull] Context context)
		{
			// CanonicalPath gives absolute paths with symlinks resolved. Outbox, Databases,
			// Preferences, Logs and PersistentCaches go under the files dir, while Caches and Temp
			// go under the cache dir, which the system may clear.
			var filesDir = new DirectoryPath(context.FilesDir!.CanonicalPath);
			var cacheDir = new DirectoryPath(context.CacheDir!.CanonicalPath);

			return new GarvivikDirectories(
				filesDir.ChildDirectory("Outbox"),
				filesDir.ChildDirectory("Databases"),
				filesDir.ChildDirectory("Preferences"),
				filesDir.ChildDirectory("Logs"),
				cacheDir.ChildDirectory("Caches"),
				filesDir.ChildDirectory("PersistentCaches"),
				cacheDir.ChildDirectory("Temp"));
		}

		[NotNull]
		static MasterCacheOperator CreateMasterCacheOperator([NotNull] GarvivikDirectories garvivikDirectories, [CanBeNull] IProfilerSession? session)
		{
			return new MasterCacheOperator(new MasterCache(garvivikDirectories, session));
		}

		/// <summary>アプリケーション クラスの初期化メソッドから実行されます。</summary>
		public static Task<PlatformGarvivikApplication> CreateForAndroidApplicationAsync(
			[CanBeNull] Context context,
			Task masterLoadPreparationTask,
			[CanBeNull] IProfilerSession? initializeProfilerSession)
		{
			Logger.Info("通常のアプリ起動のフローで GarvivikApplication の作成が呼ばれました。");

			// The lock makes concurrent callers share one creation task: the first caller starts
			// it and the rest receive the same task.
			lock (_creationLock)
			{
				if (_creationTask != null)
					return _creationTask;

				// The work runs on the thread pool so the caller is not blocked. On success the
				// field is swapped for an already completed task holding the same app, so later
				// callers get the result at once.
				_creationTask = Task.Run(async () =>
				{
					Android.Util.Log.Info(__TAG, "Init Logging");
					Logger.Info("アプリケーション ライフサイクルにおける初回起動試行です。");

					var app = await CreateForAndroidApplicationAsync(initializeProfilerSession, context!, masterLoadPreparationTask).ConfigureAwait(false);
					_creationTask = Task.FromResult(app);
					return app;
				});


				return _creationTask;
			}
		}

		/// <summary>ワーカーだけ起動するときのフローから実行されます。</summary>
		public static PlatformGarvivikApplication CreateForWorker([CanBeNull] Context context)
		{
			Logger.Info("Worker から GarvivikApplication の作成が呼ばれました。");

			Task<PlatformGarvivikApplication> creationTask;
			// Under the lock, a worker with no creation under way builds the app synchronously,
			// with no profiler session and an already completed master preparation task. Otherwise
			// it captures the running creation task.
			lock (_creationLock)
			{
				if (_creationTask == null)
				{
					var app = CreateForAndroidApplicationAsync(null, context!, Task.CompletedTask).GetAwaiter().GetResult();
					_creationTask = Task.FromResult(app);
					return app;
				}

				creationTask = _creationTask;
			}

			// The wait happens outside the lock so other creation callers are not held up.
			// GetResult rethrows the original exception rather than an AggregateException.
			return creationTask.GetAwaiter().GetResult();
		}

		/// <summary>
		/// The fields are copied first because every later step here reads them, including
		/// Repositories, the preparation task and the startup-state task.
		/// </summary>
		static void InitializeApplication([NotNull] PlatformGarvivikApplication application, [NotNull] InitialArgs args)
		{
			using var session = application.InitializeProfilerSession?.CreateChildSession("InitializePlatformGarvivikApplication", ProfilerCategory.Logics);

			application._preferencesStorage = args.PreferencesStorage;
			application._directories = args.Directories;
			application._masterCacheOperator = args.MasterCacheOperator;
			application._repositoryFactory = args.RepositoryFactory;
			application._databaseInitializationTask = args.DatabaseInitializationTask;
			application._analyticsTracker = args.AnalyticsTrackerTask;
			application._metricsCollector = args.MetricsCollectorTask;

			Task repositoryInitializationTask;
			using (session?.Profile("RunRepositoryInitialize", ProfilerCategory.Logics))
			{
				// Reading Repositories only forces its lazy construction. Wrapping that read in
				// ProfileRunAsync produces a task that InitializeOncePreparation later waits on.
				repositoryInitializationTask = application.InitializeProfilerSession.ProfileRunAsync(
					"RepositoryInitialize",
					() =>
					{
						var repositories = application.Repositories;
					});
			}

			using (session?.Profile("InitializeHttpClient", ProfilerCategory.Logics))
			{
				// A factory is registered rather than a client, so each call to the factory builds
				// a new plain HttpClient.
				GarvivikHttpClient.Initialize(() =>
				{
					return new HttpClient();
				});
			}

			using (session?.Profile("RunApplicationPreparation", ProfilerCategory.Logics))
			{
				// Task.Run keeps the waits in InitializeOncePreparation off the calling thread,
				// and the resulting task is stored in _preparation.
				var p = Task.Run(() => InitializeOncePreparation(application, args, repositoryInitializationTask));
				application._preparation.SetTask(p);
			}

			using (session?.Profile("RunGetStartupState", ProfilerCategory.Logics))
			{
				// Started at once rather than after preparation, so the startup state is worked
				// out in parallel with package loading.
				application._startupStateTask = Task.Run(async () => await application.GetStartupStateTaskAsync(args));
			}

			session.Profile("ProblemReport", () =>
				{
					// A generator is registered rather than a finished string, so the device
					// status text is rebuilt from current state each time it is invoked. It holds
					// the app description, the description loaded through PackageManager, the icon
					// resource id and formatted memory info.
					ProblemReport.SetDeviceStatusGenerator(() =>
					{
						var result = new StringBuilder();
						Application.Context.ApplicationInfo.Let(appInfo =>
							{
								result.Append("ApplicationInfo.Description: ").AppendLine(appInfo.Description);
								result.Append("ApplicationInfo.LoadDescription(PackageManager): ").AppendLine(appInfo.LoadDescription(Application.Context.PackageManager));
								result.Append("ApplicationInfo.Icon: ").AppendLine(((int)appInfo.Icon).ToString());
							})
							.Also(_ => result.AppendLine(ExceptionTracker.GetFormattedMemoryInfo()));
						return result.ToString();
					});
				});
		}

		/// <summary>
		/// The preparation step the start-up waits for: object ids, directories and the repository
		/// build finish first, then the built-in packages load and the time zone receiver is
		/// registered. The master update task is the load of the (preloaded) master cache.
		/// </summary>
		static async Task InitializeOncePreparation([NotNull] PlatformGarvivikApplication application, [NotNull] InitialArgs args, [NotNull] Task repositoryInitializationTask)
		{
			using var session = application.InitializeProfilerSession?.CreateChildSession("InitializeOncePreparation", ProfilerCategory.Logics);
			if (args.ObjectIdInitializationTask != null)
				await session.ProfileAsync("WaitForObjectIdInitialization", () => args.ObjectIdInitializationTask).ConfigureAwait(false);
			await session.ProfileAsync("WaitForEnsureDirectoriesCreated", () => args.EnsureDirectoriesCreatedTask).ConfigureAwait(false);
			await session.ProfileAsync("WaitForRepositoryInitialize", () => repositoryInitializationTask).ConfigureAwait(false);
			// The master cache load starts only now, after the repository build, and is not
			// awaited here. The preparation task can therefore finish while the cache is still
			// loading.
			application._masterUpdateTask = args.MasterCacheOperator.LoadCacheOrNullAsync();
			session.Profile("InitializePackageManager", () => application.InitializePackageManager());
			session.Profile("RegisterTimeZoneUpdater", () =>
			{
				application._timeZoneUpdater = new TimeZoneUpdater(application);
				// Registers the updater for time zone change broadcasts on the application
				// context, and the field keeps a reference to the receiver.
				Application.Context.RegisterReceiver(application._timeZoneUpdater, new IntentFilter(Intent.ActionTimezoneChanged));
			});
		}

		void InitializePackageManager()
		{
			var context = Application.Context;
			// The loader only builds version 1 theme packages as DirectoryBasedGarvivikThemeV1 and
			// returns null for everything else. For example, Theme metadata with version 2 reaches
			// the break and returns null.
			base.PackageManager.RegisterPackageLoader((dir, md) =>
			{
				var (packageId, version, internalVersion) = md;
				switch (packageId.Type)
				{
					case PackageType.Theme:
						if (version == 1)
							return new DirectoryBasedGarvivikThemeV1(packageId.ToThemeId(), internalVersion, dir, context);
						break;
				}

				return null;
			});

			// A null asset manager or a null listing becomes an empty array, so the loop is then
			// skipped.
			var assetPaths = context.Assets?.List("BuiltinPackages") ?? Array.Empty<string>();

			foreach (var path in assetPaths)
			{
				// Item1 of the parsed tuple is a nullable id. A null id makes packageId?.Type
				// null, which falls to the default branch and throws ArgumentOutOfRangeException,
				// as any non-theme type does.
				var packageId = PackageId.FromFileSystemName(path).Item1;

				// 現在はテーマのみ存在
				switch (packageId?.Type)
				{
					case PackageType.Theme:
						this.PackageManager.Load(new BuiltinGarvivikTheme(packageId.Value.ToThemeId(), context));
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// Called once, after every built-in theme has been loaded, and the default-theme check
			// below relies on that complete set.
			base.PackageManager.NotifyBuiltinThemeLoaded();

			// When the default theme id is missing, the asset list is read again and sent in a
			// ThemePackage problem report. Nothing is thrown, and startup continues.
			if (!base.PackageManager.Themes.ContainsKey(DefaultValues.UserClientPreference.ThemeId))
			{
				var paths = context.Assets?.List("BuiltinPackages") ?? Array.Empty<string>();
				ProblemReport.Send(
					ProblemReportCategory.ThemePackage,
					"ビルトイン着せかえの中にデフォルト着せかえが見つかりませんでした。 Paths: " + paths.JoinString(", "));
			}
		}

		public override DeviceInfo GetDeviceInfo()
		{
			var model = Build.Model!; // 例: Pixel
			var name = TryGetDeviceName();
			var attribute = GetDeviceAttribute();
			// The OS version is sent as the numeric API level, so an SdkInt of 33 becomes the
			// string 33.
			return new DeviceInfo(DeviceTypes.Android, attribute, model, name, "Android", ((int)Build.VERSION.SdkInt).ToString());
		}

		/// <summary>
		/// True only when the plan includes SmartPassDevice among its assigned services.
		/// </summary>
		public bool IsSmartPass() => base.UserContext.PlanStatus.AssignedServices.HasFlag(PlanAssignedService.SmartPassDevice);
		/// <summary>
		/// GetDeviceAttribute always returns Normal, so this always returns false.
		/// </summary>
		public bool IsAppPass() => GetDeviceAttribute() == DeviceAttribute.AppPass;

		public DeviceAttribute GetDeviceAttribute() => DeviceAttribute.Normal;

		protected override void CleanForLogoutCore()
		{
			// All deletions share one try block, so a failure in an earlier step skips the later
			// ones. The error is logged and logout carries on.
			try
			{
				var context = Application.Context;

				PlatformVolatileStorage.Delete(context);
				BackupStorage.Delete(context);
				// Cancels only if a notifier already exists, because reading SystemNotifier here
				// would create and initialize one just to cancel it.
				_platformNotifier?.CancelAllNotification();

				WidgetCalendarBase.DeletePreferences(context);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Android 版固有ファイルの削除に失敗しました。");
			}
		}

		/// <summary>
		/// Restarts by launching an activity in a fresh task and then killing this process, so
		/// nothing after KillProcess runs.
		/// </summary>
		public void ShutdownAndRestart(Intent? intent = null)
		{
			// 解除しないとサービスが終了できない
			StickyNotificationBar.Instance.StopService();

			if (intent == null)
			{
				intent = new Intent(Application.Context, typeof(BootstrapActivity));
			}

			// ClearTask with NewTask drops the existing activity stack, and NewTask is needed to
			// start an activity from the application context.
			intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
			Application.Context.StartActivity(intent);

			Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
		}

		/// <summary>多重動作制約を強制的にリセットします。</summary>
		public void ForceReleaseAntiMultiOperation()
		{
			// Disposes the current instance if there is one and replaces it, so the
			// AntiMultiOperation property then returns a fresh object.
			_antiMultiOperation?.Dispose();
			_antiMultiOperation = new AntiMultiOperation();
		}

		// MEMO: もしこの動作でトラブルが出るようならホワイトリスト方式に変更する
		static readonly string[] excludedPaths = new[]
		{
			"Caches/Attachments",
			"Caches/Packages",
			"Caches/Stamps",
			"Caches/StampSets"
		};

		/// <summary>
		/// The media pattern ignores case, while the realm patterns do not. For example, photo.PNG
		/// matches the third pattern, but x.REALM.NOTE matches neither realm pattern.
		/// </summary>
		static readonly HashSet<Regex> excludedPatterns = new HashSet<Regex>
		{
			new Regex(@".+\.realm\.note$", RegexOptions.Compiled),
			new Regex(@".+\.realm\.management$", RegexOptions.Compiled),
			new Regex(@".+\.(mp4|png|jpg)$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
		};

		/// <summary>
		/// Each entry pairs a physical file path with its path inside the archive. databases and
		/// shared_prefs come from the device data dir, and the rest come from Directories.
		/// </summary>
		protected override IEnumerable<(string physicalPath, string logicalPath)> CreateApplicationDataArchiveForReportCore()
		{
			var deviceProtectedApplicationDataDir = new DirectoryPath(new Java.IO.File(Application.Context.ApplicationInfo!.DataDir!).CanonicalPath!);
			var paths = new[]
				{
					("databases", deviceProtectedApplicationDataDir.ChildDirectory("databases")),
					("shared_prefs", deviceProtectedApplicationDataDir.ChildDirectory("shared_prefs")),
					("files/Databases", Current.Directories.Databases),
					("files/Preferences", Current.Directories.Preferences),
					("files/Logs", Current.Directories.Logs),
					("cache/Caches", Current.Directories.Cache),
				}
				.Where(x => x.Item2.Exists());

			// Directories that do not exist are dropped before they are expanded. Every file
			// GetFileRelativePath finds is emitted except one named prefs-device-protected.xml,
			// which is matched by file name in every directory. As an iterator, nothing is read
			// until the caller enumerates.
			foreach (var entry in
				from x in paths
				from y in GetFileRelativePath(x.Item1, x.Item2)
				where Path.GetFileName(y.Source) != @"prefs-device-protected.xml"
				select (y.Source, y.RelativePath))
			{
				yield return entry;
			}
		}

		public override Task RunBackgroundTaskAsync(string name, Func<CancellationToken, Task> action, [CanBeNull] TimeSpan estimatedTimeToCancel = default)
		{
			var cts = new CancellationTokenSource();

			// The action runs on the thread pool, and the returned task completes or faults
			// together with it.
			var t = Task.Run(async () =>
			{
				await action(cts.Token).ConfigureAwait(false);
			}, cts.Token);

			return t;
		}

		protected override IScheduler CreateMainThreadScheduler()
		{
			return new MainThreadScheduler();
		}

		protected override void OnCalendarItemSourceManagerInitialized(CalendarItemSourceManager calendarItemSourceManager)
		{
			// カレンダーアプリ連携
			var provider = new CalendarProviderCalendarItemProvider();
			calendarItemSourceManager.AddProvider(provider);
		}

		protected override void ShutdownCore()
		{
			// Finishes each app task so it leaves the recents list, then kills the process. A null
			// ActivityManager yields an empty list, and execution goes straight to the kill.
			var tasks = Android.App.ActivityManager.FromContext(Application.Context)?.AppTasks ?? Array.Empty<ActivityManager.AppTask>();
			foreach (var x in tasks)
			{
				x.FinishAndRemoveTask();
			}

			Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
		}

		/// <summary>
		/// Throws InvalidOperationException instead of returning null when no user client id is
		/// stored.
		/// </summary>
		public override UserClientId GetValidUserClientId() => PreferencesStorage.GetUserClientId() ?? throw new InvalidOperationException("PreferencesStorage に UserClientId がセットされていません。");

		public override Garvivik.Client.Logics.Procedures.User.UserCreation CreateUserCreation()
		{
			return new PlatformUserCreation();
		}

		public override UserClientEdit CreateUserClientEdit()
		{
			return new PlatformUserClientEdit();
		}

		public override CalendarUpdater CreateCalendarUpdater(Calendar calendar)
		{
			return new Logics.Calendar.PlatformCalendarUpdater(calendar);
		}

		public override IOnboarding CreateOnboarding() => CreatePlatformOnboarding();

		public PlatformOnboarding CreatePlatformOnboarding() => new PlatformOnboarding();

		#region Lifecycle

		/// <summary>
		/// Base disposal runs first. Platform objects are released only when disposing is true, and
		/// the null-conditional calls skip services that were never created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (!disposing)
				return;

			_notificationObserver?.Dispose();
			_antiMultiOperation?.Dispose();
			_calendarProviderCalendarService?.Dispose();
			_activityObserver.Dispose();
			_repositories?.Dispose();
		}

		/// <summary>
		/// Publishes the instance as the shared Current and clears the cached creation task under
		/// the same lock. A later creation call then starts a new creation instead of returning
		/// this instance.
		/// </summary>
		public static void Register(PlatformGarvivikApplication application)
		{
			lock (_creationLock)
			{
				GarvivikApplication.Current = application;
				_creationTask = null;
			}
		}

		[NotNull]
		public static string TryGetDeviceName()
		{
			// Tries the Global settings table and then the System table for device_name, and
			// returns an empty string when both are null, so the result is never null.
			return Android.Provider.Settings.Global.GetString(Application.Context.ContentResolver, "device_name")
				?? Android.Provider.Settings.System.GetString(Application.Context.ContentResolver, "device_name")
				?? "";
		}

		#endregion

		/// <summary>
		/// Maps the stored shared onboarding step onto platform step flags and marks them
		/// completed. A missing value or any step other than the two handled ones leaves the flags
		/// at None.
		/// </summary>
		static void ConvertOnboardingStepToPlatform()
		{
			var step = PlatformOnboardingSteps.None;

			var saveStep = (OnboardingStep?)Current.PreferencesStorage.GetInt32(Garvivik.Client.Infrastructures.PreferencesStorage.Key.OnboardingCurrentStep);
			switch (saveStep)
			{
				case OnboardingStep.AppealFreeTheme:
					step |= PlatformOnboardingSteps.AppealExternalCalendar;
					break;
				// A stored step past both appeals marks the external calendar and the free theme
				// steps done; one at the free theme appeal marks only the external calendar step.
				case OnboardingStep.Complete:
					step |= PlatformOnboardingSteps.AppealExternalCalendar;
					step |= PlatformOnboardingSteps.AppealFreeTheme;
					break;
			}

			// Runs even when the step is None, which passes no flags to SetStepCompleted.
			Current.CreatePlatformOnboarding().SetStepCompleted(step);
		}
	}
}
