using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Logics;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Mio;

namespace Garvivik.Tests.Api
{
    /// <summary>
    /// The platform application (GarvivikApplication.Current) as the client's procedures read it:
    /// the API endpoint, the clock, the device info and version, and the current device's own
    /// database (through the app's repository factory) and preferences. The app's start-up
    /// (user and calendar initialization) and analytics do nothing. Use switches the device.
    /// </summary>
    public class TestApplication : DispatchProxy
    {
        private string _endpoint;
        private ClockProvider _clock;
        private IGarvivikApplicationInitialization _initialization;
        private IAnalyticsTracker _analytics;

        public Device Current { get; private set; }

        public static TestApplication Install(string endpoint)
        {
            // As the app does at start, so client ids can be made.
            ClientObjectId.Initialize();
            var application = Create<IGarvivikApplication, TestApplication>();
            var self = (TestApplication)(object)application;
            self._endpoint = endpoint;
            self._clock = new ClockProvider();
            self._initialization = Memory.Create<IGarvivikApplicationInitialization>();
            self._analytics = Memory.Create<IAnalyticsTracker>();
            typeof(GarvivikApplication).GetProperty(nameof(GarvivikApplication.Current))!.SetValue(null, application);
            return self;
        }

        public void Use(Device device) => Current = device;

        protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
        {
            "get_" + nameof(IGarvivikApplication.ApiEndpoint) => _endpoint,
            "get_" + nameof(IGarvivikApplication.Clock) => _clock,
            "get_" + nameof(IGarvivikApplication.Version) => new AppVersion(DeviceTypes.Android, "4.0.0"),
            nameof(IGarvivikApplication.GetDeviceInfo) => new DeviceInfo(DeviceTypes.Android, default, "Pixel", "test", "Android", "14"),
            "get_" + nameof(IGarvivikApplication.Initialization) => _initialization,
            "get_" + nameof(IGarvivikApplication.AnalyticsTracker) => _analytics,
            "get_" + nameof(IGarvivikApplication.PreferencesStorage) => Current.Preferences,
            "get_" + nameof(IGarvivikApplication.VolatileStorage) => Current.VolatileStorage,
            "get_" + nameof(IGarvivikApplication.Directories) => Current.Directories,
            "get_" + nameof(IGarvivikApplication.Repositories) => Current.Repositories,
            nameof(IGarvivikApplication.CleanForLogout) or nameof(IDisposable.Dispose) => null,
            _ => throw new NotSupportedException(targetMethod.Name),
        };

        /// <summary>One device: its own directories, database and preferences.</summary>
        public class Device
        {
            public GarvivikDirectories Directories { get; }
            public StaticRepositories Repositories { get; }
            public IPreferencesStorage Preferences { get; } = Memory.Create<IPreferencesStorage>();
            public IVolatileStorage VolatileStorage { get; } = Memory.Create<IVolatileStorage>();

            public Device(string root)
            {
                DirectoryPath Dir(string name) => new DirectoryPath(Path.Combine(root, name));
                Directories = new GarvivikDirectories(Dir("outbox"), Dir("db"), Dir("prefs"), Dir("logs"), Dir("cache"), Dir("pcache"), Dir("temp"));
                Directories.EnsureCreated();
                Repositories = new StaticRepositories(new MasterCacheOperator(null),
                    new DefaultDbRepositoryFactory(new DefaultDbRepositorySettings(Directories), null));
            }
        }

        /// <summary>
        /// A storage kept in memory: Set(key, value) and SetX(value) store, Get(key) and GetX() read
        /// back (default when unset), Remove/RemoveAll drop; a method returning Task is done at once.
        /// </summary>
        public class Memory : DispatchProxy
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
    }
}
