using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Introduction;
using Garvivik.Client.Logics.Procedures.User;
using Garvivik.Client.Notifications;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Synchronization;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Garvivik.Tests.App
{
    /// <summary>Every test class that sets GarvivikApplication.Current (one process-wide value) runs in this collection, one at a time.</summary>
    [CollectionDefinition(Name)]
    public class CurrentApplication
    {
        public const string Name = "GarvivikApplication.Current";
    }

    /// <summary>
    /// The client's own GarvivikApplication over a fresh device directory, against the API server stand-in:
    /// InitializeAsync signs a new user up through the app's UserCreation, which also runs the app's user and
    /// calendar initialization, so procedures see a started Calendar and UserContext as on the phone.
    /// Only the platform's parts are given here (storage in memory, a no-op tracker and notifier).
    /// </summary>
    public sealed class PlannerApp : GarvivikApplication, IGarvivikApplication, IAsyncLifetime
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), $"garvivik-app-{Guid.NewGuid():N}");
        private readonly GarvivikDirectories _directories;
        private readonly StaticRepositories _repositories;
        private readonly Initializers _initializers = new HeldBackInitializers();
        private readonly List<PlannerApp> _otherDevices = new List<PlannerApp>();
        private WebApplication _server;
        private string _endpoint;
        private bool _ended;

        public PlannerApp() : base(null)
        {
            Mio.DirectoryPath Dir(string name) => new Mio.DirectoryPath(Path.Combine(_root, name));
            _directories = new GarvivikDirectories(Dir("outbox"), Dir("db"), Dir("prefs"), Dir("logs"), Dir("cache"), Dir("pcache"), Dir("temp"));
            _directories.EnsureCreated();
            _repositories = new StaticRepositories(new MasterCacheOperator(new MasterCache()),
                new DefaultDbRepositoryFactory(new DefaultDbRepositorySettings(_directories), null));
            // As the platform does at start: the built-in (system) theme is loaded before any other.
            PackageManager.Load(new Theme(DefaultValues.UserClientPreference.ThemeId, isBuiltin: true));
            PackageManager.NotifyBuiltinThemeLoaded();
        }

        /// <summary>The API server stand-in, started on a free loopback port; returns it with its address.</summary>
        internal static async Task<(WebApplication Server, string Endpoint)> StartServerAsync()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = GarvivikApi.ApiServer.Build(new[] { "--urls", $"http://127.0.0.1:{port}" });
            await server.StartAsync();
            return (server, $"http://127.0.0.1:{port}/");
        }

        /// <summary>
        /// The app's start as the README gives it: the host runner in its own process (the app's API endpoint is read once per
        /// process, the main looper and crash handling are process-wide), over a fresh data folder, pointed at a new API server
        /// stand-in and fed these commands, one a line, then quit; returns what it printed and its exit code.
        /// </summary>
        internal static async Task<(string Output, int ExitCode)> RunHostAsync(params string[] commands)
        {
            var (server, endpoint) = await StartServerAsync();
            await using var _ = server;
            var data = Directory.CreateTempSubdirectory("garvivik-host-").FullName;
            try
            {
                var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
                    { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"), "--data", data }) start.ArgumentList.Add(arg);
                start.Environment["GARVIVIK_API_ENDPOINT"] = endpoint;
                start.Environment["GARVIVIK_STATIC_ASSETS_ENDPOINT"] = endpoint + "Static/";
                using var host = Process.Start(start);
                var output = host.StandardOutput.ReadToEndAsync();
                var errors = host.StandardError.ReadToEndAsync();
                await host.StandardInput.WriteAsync(string.Join("\n", commands.Append("quit").Append("")));
                host.StandardInput.Close();
                using (var timeout = new CancellationTokenSource(TimeSpan.FromMinutes(2)))
                    try { await host.WaitForExitAsync(timeout.Token); }
                    catch (OperationCanceledException) { host.Kill(entireProcessTree: true); host.WaitForExit(); }
                return (await output + await errors, host.ExitCode);
            }
            finally { Directory.Delete(data, recursive: true); }
        }

        public async Task InitializeAsync()
        {
            (_server, _endpoint) = await StartServerAsync();

            ClientObjectId.Initialize();
            GarvivikHttpClient.Initialize(() => new HttpClient());
            Current = this;
            var created = await new Account().CreateNewUserAsync();
            Assert.True(created.IsSucceeded, created.Exception?.ToString() ?? created.Message);
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
            foreach (var device in _otherDevices.Append(this))
            {
                device._ended = true;
                device.Dispose();
                try { Directory.Delete(device._root, recursive: true); } catch (IOException) { }
            }
        }

        /// <summary>Another device of the same server: its own directories, database and preferences, no user yet; it ends with this one.</summary>
        public PlannerApp NewDevice()
        {
            var device = new PlannerApp { _endpoint = _endpoint };
            _otherDevices.Add(device);
            return device;
        }

        /// <summary>Makes this device GarvivikApplication.Current. The one it replaces is not disposed (as setting Current does) until its fixture ends, so it can be switched back to.</summary>
        public void Use() => Current = this;

        protected override void Dispose(bool disposing)
        {
            if (_ended) base.Dispose(disposing);
        }

        private class Account : UserCreation
        {
            protected override void OnUserCreated(UserResponse userResponse, UserClientResponse userClientResponse) { }
        }

        /// <summary>
        /// The start-up's background refresh of stamp and theme statuses is held back, as the platform does (by 5 s
        /// there), here past the tests, so that it does not race the statuses a test sets.
        /// </summary>
        private class HeldBackInitializers : Initializers
        {
            private readonly UserInitializer _userInitializer = new HeldBackUserInitializer();
            public override UserInitializer UserInitializer => _userInitializer;

            private class HeldBackUserInitializer : UserInitializer
            {
                protected override TimeSpan InitializationDelay => TimeSpan.FromHours(1);
            }
        }

        /// <summary>The master data kept in memory, as the platform keeps it in a file.</summary>
        private class MasterCache : IMasterCache
        {
            private MasterDataResponse _master;
            public Task<MasterDataResponse> LoadCacheOrNullAsync() => Task.FromResult(_master);
            public Task SaveCacheAsync(MasterDataResponse master) { _master = master; return Task.CompletedTask; }
            public ByteSize GetSize() => default;
            public void DeleteCache() => _master = null;
        }

        /// <summary>A theme package, shipped with the app (built-in) or downloaded; its metadata is a name only.</summary>
        public class Theme : GarvivikThemeV1Base
        {
            public Theme(ThemeId id, bool isBuiltin) : base(id, 1, MetadataLoader.Lazy(() => new SerializedData { Name = $"Theme {id}" })) => IsBuiltin = isBuiltin;
            public override bool IsBuiltin { get; }
            public override JstClientDateTime DownloadedAt => default;
        }

        /// <summary>
        /// A storage kept in memory: Set(key, value) and SetX(value) store, Get(key) and GetX() read
        /// back (default when unset), Remove/RemoveAll drop; a method returning Task is done at once.
        /// </summary>
        private class Memory : DispatchProxy
        {
            private readonly Dictionary<object, object> _values = new Dictionary<object, object>();

            public static T Create<T>() => Create<T, Memory>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var name = targetMethod.Name;
                var returnType = targetMethod.ReturnType;
                if (name == "Set" && args.Length == 2) _values[args[0]] = args[1];
                else if (name.StartsWith("Set") && args.Length == 1) _values[name.Substring(3)] = args[0];
                else if (name == "Remove") _values.Remove(args[0]);
                else if (name == "RemoveAll")
                {
                    var match = (Func<PreferencesStorage.Key, bool>)args[0];
                    foreach (var key in _values.Keys.OfType<PreferencesStorage.Key>().Where(match).ToList()) _values.Remove(key);
                }
                else if (returnType == typeof(Task)) return Task.CompletedTask;
                else if ((args.Length == 1 ? args[0] : name.StartsWith("Get") ? name.Substring(3) : null) is { } key &&
                         _values.TryGetValue(key, out var value) && returnType.IsInstanceOfType(value))
                    return value;

                return returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
            }
        }

        string IGarvivikApplication.ApiEndpoint => _endpoint;
        public override AppVersion Version { get; } = new AppVersion(DeviceTypes.Android, "4.0.0");
        public override StaticRepositories Repositories => _repositories;
        public override IAnalyticsTracker AnalyticsTracker { get; } = Memory.Create<IAnalyticsTracker>();
        public override IMetricsCollector MetricsCollector { get; } = Memory.Create<IMetricsCollector>();
        public override ISystemNotifier SystemNotifier { get; } = Memory.Create<ISystemNotifier>();
        public override IPreferencesStorage PreferencesStorage { get; } = Memory.Create<IPreferencesStorage>();
        public override IVolatileStorage VolatileStorage { get; } = Memory.Create<IVolatileStorage>();
        public override GarvivikDirectories Directories => _directories;
        public override ICommerceService CommerceService { get; } = Memory.Create<ICommerceService>();
        protected override Initializers InitializersInstance => _initializers;
        protected override StartupPerformanceTracer StartupPerformanceTracer => throw new NotSupportedException();

        public override DeviceInfo GetDeviceInfo() => new DeviceInfo(DeviceTypes.Android, default, "Pixel", "test", "Android", "14");
        public override UserClientId GetValidUserClientId() => PreferencesStorage.GetUserClientId().Value;
        public override UserCreation CreateUserCreation() => new Account();
        public override UserClientEdit CreateUserClientEdit() => throw new NotSupportedException();
        public override IOnboarding CreateOnboarding() => throw new NotSupportedException();
        protected override IScheduler CreateMainThreadScheduler() => ImmediateScheduler.Instance;
        protected override void OnCalendarItemSourceManagerInitialized(CalendarItemSourceManager calendarItemSourceManager) { }
        protected override void ShutdownCore() { }
        protected override void CleanForLogoutCore() { }
        protected override IEnumerable<(string physicalPath, string logicalPath)> CreateApplicationDataArchiveForReportCore() => Array.Empty<(string, string)>();
        public override Task RunBackgroundTaskAsync(string name, Func<CancellationToken, Task> action, TimeSpan estimatedTimeToCancel = default) => action(CancellationToken.None);
        protected override Task PrepareApplicationAsync() => Task.CompletedTask;
        protected override Task<StartupState> GetStartupStateCoreAsync() => Task.FromResult(StartupState.Ok);
        protected override Task FirstRunAsync() => Task.CompletedTask;
        protected override Task NormalRunAsync() => Task.CompletedTask;
        protected override Task MigrationFromV3RunAsync() => Task.CompletedTask;
        protected override Task OnInitializationErrorAsync() => Task.CompletedTask;
        protected override Task InitializePlatformCalendar() => Task.CompletedTask;
    }
}
