// Stands in for the Android system's part in running an app: it creates the [Application] class,
// starts activities (with their lifecycle calls and back stack), services and broadcasts as the app
// asks through HostRequests, and runs the main looper. The app is found by reflection only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace AndroidHost
{
    public sealed class Device
    {
        enum State { Created, Started, Resumed, Paused, Stopped }

        sealed class Record
        {
            public Activity Activity;
            public State State;
            public Activity Caller;
            public int RequestCode = -1;
            public bool NoHistory;
        }

        readonly List<Record> stack = new();
        readonly Queue<Activity> finishing = new();
        readonly Queue<Activity> recreating = new();
        readonly Dictionary<Type, Service> services = new();
        int startId;
        (Record Caller, int RequestCode, Intent Intent)? outside;

        /// <summary>The device the runner plays (the launcher and the screen reach it here).</summary>
        public static Device Current { get; private set; }

        public Assembly App { get; }
        public Application Application { get; private set; }
        public Type LauncherActivity { get; }
        public TextWriter Log { get; set; } = Console.Out;

        /// <summary>Loads the app's resources and manifest package, and readies the main looper on the calling thread.</summary>
        public Device(Assembly app, string dataDirectory)
        {
            App = app;
            Current = this;
            var dir = Path.GetFullPath(dataDirectory);
            Directory.CreateDirectory(dir);
            Context.HostDataDirectory = dir;
            System.Environment.SetEnvironmentVariable("ANDROID_HOST_DATA", dir);
            var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (File.Exists(manifest))
            {
                var root = XDocument.Load(manifest).Root;
                XNamespace android = "http://schemas.android.com/apk/res/android";
                if ((string)root?.Attribute("package") is string package) Context.HostPackageName = package;
                if ((string)root?.Attribute(android + "versionName") is string versionName) Android.Content.PM.PackageManager.HostVersionName = versionName;
                if (int.TryParse((string)root?.Attribute(android + "versionCode"), out var versionCode)) Android.Content.PM.PackageManager.HostVersionCode = versionCode;
            }
            Android.Content.PM.PackageManager.HostSourceDir = app.Location;
            var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            HostResources.Load(resource, Path.Combine(AppContext.BaseDirectory, "Resources"));
            LauncherActivity = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            Looper.PrepareMainLooper();
            Looper.MainLooper.RunPending();
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext());
            HostActivities.FinishRequested += a => { lock (finishing) finishing.Enqueue(a); };
            HostActivities.RecreateRequested += a => { lock (recreating) recreating.Enqueue(a); };
        }

        public IReadOnlyList<Activity> Activities => stack.Select(r => r.Activity).ToList();
        public Activity Top => stack.Count == 0 ? null : stack[^1].Activity;

        /// <summary>What Android does when the launcher icon is tapped: the application (once), then the launcher activity.</summary>
        public void Launch()
        {
            if (Application == null)
            {
                var type = App.GetTypes().First(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
                Application = (Application)Create(type);
                Application.Context = Application;
                AndroidX.Lifecycle.ProcessLifecycleOwner.Attach(Application);
                AddProviders();
                Application.OnCreate();
            }
            var intent = new Intent(Intent.ActionMain).AddCategory("android.intent.category.LAUNCHER").SetClass(Application, LauncherActivity);
            intent.AddFlags(ActivityFlags.NewTask);
            StartActivity(intent, null, -1);
        }

        /// <summary>The app's content providers, each under its authorities, made before the application's OnCreate as Android does.</summary>
        void AddProviders()
        {
            foreach (var t in App.GetTypes().Where(t => typeof(ContentProvider).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ContentProviderAttribute>() != null))
            {
                var p = (ContentProvider)Create(t);
                p.Context = Application;
                p.OnCreate();
                lock (ContentResolver.Providers)
                    foreach (var a in t.GetCustomAttribute<ContentProviderAttribute>().Authorities) ContentResolver.Providers[a.Replace("${applicationId}", Context.HostPackageName)] = p;
            }
        }

        internal static object Create(Type type)
        {
            var plain = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (plain != null) return plain.Invoke(null);
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
        }

        /// <summary>Runs what is due: looper work, the app's requests, finishes and recreations, alarms and work.
        /// Answers how much of it was the app's own steps (delayed looper work, such as animation frames, is not counted).</summary>
        public int Pump()
        {
            var before = Looper.MainLooper.ImmediateWorkRun;
            Looper.MainLooper.RunPending();
            int n = (int)(Looper.MainLooper.ImmediateWorkRun - before);
            while (HostRequests.Queue.TryDequeue(out var r))
            {
                n++;
                switch (r.Kind)
                {
                    case HostRequestKind.StartActivity: StartActivity(r.Intent, r.From as Activity, -1); break;
                    case HostRequestKind.StartActivityForResult: StartActivity(r.Intent, r.From as Activity, r.RequestCode); break;
                    case HostRequestKind.StartService: StartService(r.Intent); break;
                    case HostRequestKind.StopService: StopService(r.Intent); break;
                    case HostRequestKind.SendBroadcast: SendBroadcast(r.Intent); break;
                }
            }
            while (Take(finishing) is Activity a) { n++; Remove(a); }
            while (Take(recreating) is Activity a) { n++; Recreate(a); }
            foreach (var s in services.Where(s => s.Value.Stopped).ToList()) { n++; services.Remove(s.Key); s.Value.OnDestroy(); }
            return n + FireAlarms() + RunWork();
        }

        /// <summary>Sends the operations of the alarms that are due; a repeating one is set again.</summary>
        static int FireAlarms()
        {
            List<AlarmManager.Alarm> due;
            lock (AlarmManager.Alarms)
            {
                due = AlarmManager.Alarms.Where(a => a.TriggerAtMillis <= Now(a)).ToList();
                foreach (var a in due)
                    if (a.IntervalMillis > 0) a.TriggerAtMillis += a.IntervalMillis;
                    else AlarmManager.Alarms.Remove(a);
            }
            foreach (var a in due) if (!a.Operation.Canceled) a.Operation.Send();
            return due.Count;
        }

        /// <summary>The time on the alarm's own clock (wall clock or time since boot).</summary>
        static long Now(AlarmManager.Alarm a) => a.Type is AlarmType.Rtc or AlarmType.RtcWakeup ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : SystemClock.ElapsedRealtime();

        /// <summary>Lists the alarms set, soonest first; with fireNext, the soonest comes due now (the next pump sends it).</summary>
        public void Alarms(bool fireNext)
        {
            lock (AlarmManager.Alarms)
            {
                var set = AlarmManager.Alarms.OrderBy(a => a.TriggerAtMillis - Now(a)).ToList();
                if (fireNext && set.Count > 0) set[0].TriggerAtMillis = Now(set[0]);
                foreach (var a in fireNext ? set.Take(1) : set)
                    Log.WriteLine($"alarm {DateTimeOffset.Now.AddMilliseconds(a.TriggerAtMillis - Now(a)):yyyy-MM-dd HH:mm zzz} {Describe(a.Operation.Intent)}");
                if (set.Count == 0) Log.WriteLine("(no alarm set)");
            }
        }

        /// <summary>Runs the enqueued work that is due on a pool thread, as WorkManager's executor does; periodic work comes again.</summary>
        int RunWork()
        {
            var manager = AndroidX.Work.WorkManager.Instance;
            List<(string UniqueName, AndroidX.Work.WorkRequest Request, DateTime DueAt)> due;
            lock (manager.Enqueued)
            {
                due = manager.Enqueued.Where(e => e.DueAt <= DateTime.UtcNow).ToList();
                foreach (var e in due) manager.Enqueued.Remove(e);
                foreach (var e in due.Where(e => e.Request is AndroidX.Work.PeriodicWorkRequest))
                    manager.Enqueued.Add((e.UniqueName, e.Request, DateTime.UtcNow + ((AndroidX.Work.PeriodicWorkRequest)e.Request).RepeatInterval));
            }
            foreach (var e in due)
                System.Threading.Tasks.Task.Run(() =>
                {
                    var parameters = new AndroidX.Work.WorkerParameters(e.Request.Id, e.Request.Tags) { InputData = e.Request.InputData };
                    var worker = (AndroidX.Work.Worker)Activator.CreateInstance(e.Request.WorkerType, Application.Context, parameters);
                    Log.WriteLine($"work {e.Request.WorkerType.Name}: {worker.DoWork().GetType().Name}");
                });
            return due.Count;
        }

        static Activity Take(Queue<Activity> q) { lock (q) return q.Count == 0 ? null : q.Dequeue(); }

        /// <summary>The app's component an intent names, or the one whose intent filter takes its action and data, as Android
        /// matches them: the scheme (host, path) and the type (the intent's, or a content URI's from its provider).</summary>
        public Type Resolve(Intent intent, Type kind)
        {
            if (intent.ComponentType != null) return intent.ComponentType;
            var types = App.GetTypes().Where(t => kind.IsAssignableFrom(t) && !t.IsAbstract);
            if (intent.Component != null)
                return types.FirstOrDefault(t => t.FullName == intent.Component.ClassName || ManifestName(t) == intent.Component.ClassName);
            if (intent.Action == null) return null;
            var scheme = intent.Data?.Scheme;
            var type = intent.Type ?? (scheme == "content" ? Application.ContentResolver.GetType(intent.Data) : null);
            if (intent.Action == Intent.ActionMain && kind.IsAssignableFrom(LauncherActivity)) return LauncherActivity;
            return types.FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)
                && (f.DataScheme == null && f.DataSchemes == null ? (f.DataMimeTypes == null ? scheme == null : scheme is null or "content" or "file")
                    : f.DataScheme == scheme || f.DataSchemes?.Contains(scheme) == true)
                && (f.DataMimeTypes == null ? type == null : f.DataMimeTypes.Any(m => m == type || m.EndsWith("/*") && type?.StartsWith(m[..^1]) == true))
                && (f.DataHosts == null || f.DataHosts.Contains(intent.Data?.Host))
                && (f.DataPathPattern == null || System.Text.RegularExpressions.Regex.IsMatch(intent.Data?.Path ?? "", "^" + f.DataPathPattern + "$"))));
        }

        static string ManifestName(Type t) => t.GetCustomAttribute<ActivityAttribute>()?.Name ?? t.GetCustomAttribute<ServiceAttribute>()?.Name
            ?? t.GetCustomAttribute<BroadcastReceiverAttribute>()?.Name;

        Record Find(Activity a) => stack.FirstOrDefault(r => r.Activity == a);

        void Sync() { HostActivities.Running.Clear(); HostActivities.Running.AddRange(stack.Select(r => r.Activity)); }

        public void StartActivity(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Categories.Contains(Intent.CategoryHome)) { Home(); return; }
            var type = Resolve(intent, typeof(Activity));
            var phoneApp = type == null ? Android.Content.PM.PackageManager.PhoneAppFor(intent) : null;
            // the phone's own app (store, maps, browser, settings) opens over the app's top screen also when a notification or the application starts it
            if (type == null && (requestCode >= 0 || phoneApp != null) && (Find(caller) ?? (caller == null && phoneApp != null ? stack.LastOrDefault(r => !r.Activity.IsFinishing) : null)) is Record waiting)
            { Await(waiting, requestCode, intent); return; }
            if (type == null && intent.Action == Intent.ActionChooser && intent.GetParcelableExtra(Intent.ExtraIntent) is Intent shared)
            {   // the share sheet: what it would hand to the app the user picks; no other app is here to take it
                Log.WriteLine($"(share sheet \"{intent.GetStringExtra(Intent.ExtraTitle)}\": {shared.Action} {shared.Type} subject \"{shared.GetStringExtra(Intent.ExtraSubject)}\" text \"{shared.GetStringExtra(Intent.ExtraText)?.Replace("\n", "\\n")}\"; no other app here takes it)");
                return;
            }
            if (type == null) { Log.WriteLine($"(no activity of the app takes {Describe(intent)})"); return; }
            if (type == LauncherActivity && intent.Action == Intent.ActionMain && stack.Count > 0)
            {   // the launcher icon brings the app's task forward as it was
                Log.WriteLine("<- " + stack[^1].Activity.GetType().Name);
                if (stack[^1].State != State.Resumed) Bring(stack[^1]);
                return;
            }
            var manifest = type.GetCustomAttribute<ActivityAttribute>();
            var mode = manifest?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            var flags = intent.Flags;
            var replaced = new List<Record>();
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
                replaced.AddRange(stack);
            else
            {
                var existing = stack.LastOrDefault(r => r.Activity.GetType() == type && !r.Activity.IsFinishing);
                if (existing != null && (flags.HasFlag(ActivityFlags.ClearTop) || mode == Android.Content.PM.LaunchMode.SingleTask || mode == Android.Content.PM.LaunchMode.SingleInstance))
                {
                    foreach (var above in stack.Skip(stack.IndexOf(existing) + 1).Reverse().ToList()) Remove(above.Activity);
                    if (flags.HasFlag(ActivityFlags.SingleTop) || mode != Android.Content.PM.LaunchMode.Multiple) { Deliver(existing, intent); return; }
                    replaced.Add(existing);
                }
                else if (existing != null && existing == stack[^1] && (flags.HasFlag(ActivityFlags.SingleTop) || mode == Android.Content.PM.LaunchMode.SingleTop))
                { Deliver(existing, intent); return; }
            }

            var previous = stack.Count == 0 ? null : stack[^1];
            if (previous?.State == State.Resumed) { HostActivities.Pause(previous.Activity); previous.State = State.Paused; }
            var activity = NewActivity(type, intent);
            var record = new Record { Activity = activity, Caller = requestCode >= 0 ? caller : null, RequestCode = requestCode,
                NoHistory = manifest?.NoHistory == true || flags.HasFlag(ActivityFlags.NoHistory) };
            stack.Add(record);
            Sync();
            HostActivities.Running.RemoveAll(a => replaced.Any(r => r.Activity == a)); // gone from the task before the new one is made
            Log.WriteLine("-> " + type.Name);
            Run(record, null);
            if (previous != null && stack.Contains(previous) && !previous.Activity.IsFinishing)
            {
                // one already stopped (the app in the background, started from a notification) is not stopped twice
                if (previous.State != State.Stopped) { HostActivities.Stop(previous.Activity); previous.State = State.Stopped; }
                if (previous.NoHistory) previous.Activity.Finish();
            }
            foreach (var r in replaced) Remove(r.Activity);
        }

        /// <summary>Another app's activity started for a result (a gallery, a camera), or the store, maps, browser or settings app: it covers the caller until it answers.</summary>
        void Await(Record caller, int requestCode, Intent intent)
        {
            outside = (caller, requestCode, intent);
            Log.WriteLine($"-> (another app: {Describe(intent)}{(intent.Type == null ? "" : " " + intent.Type)}; `answer <file>` or `back`)");
            if (caller.State == State.Resumed) { HostActivities.Pause(caller.Activity); caller.State = State.Paused; }
            if (caller.State != State.Stopped) { HostActivities.Stop(caller.Activity); caller.State = State.Stopped; }
        }

        /// <summary>What the other app that covers the app was asked, if one does.</summary>
        public string Waiting => outside is var (_, _, i) ? Describe(i) : null;

        /// <summary>The other app's answer: the gallery gives the content URI of the picture, the camera writes it to the
        /// output URI the app passed; no file (or the back key) cancels. The caller then has its result and comes back.</summary>
        public void Answer(string file)
        {
            if (outside is not var (caller, code, intent)) { Log.WriteLine("(no other app is waiting to answer)"); return; }
            Intent data = null;
            if (file != null && !File.Exists(file)) { Log.WriteLine($"(no file {file})"); return; }
            if (file != null && intent.Action == Intent.ActionGetContent) data = new Intent().SetData(MediaStoreProvider.Add(Path.GetFullPath(file)));
            else if (file != null && intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                using (var to = Application.ContentResolver.OpenOutputStream((Android.Net.Uri)intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput)))
                using (var from = File.OpenRead(file)) from.CopyTo(to);
                data = new Intent();
            }
            else if (file != null) { Log.WriteLine($"(the other app takes no file: {Describe(intent)})"); return; }
            outside = null;
            if (Find(caller.Activity) == null) return;
            Log.WriteLine("<- " + caller.Activity.GetType().Name);
            if (code >= 0) HostActivities.Result(caller.Activity, code, data == null ? Result.Canceled : Result.Ok, data);
            if (caller == stack[^1]) Bring(caller);
        }

        /// <summary>The activity, with its intent and the theme the manifest gives it (its own, else the application's).</summary>
        Activity NewActivity(Type type, Intent intent)
        {
            var activity = (Activity)Create(type);
            activity.Intent = intent;
            var theme = HostResources.Reference(type.GetCustomAttribute<ActivityAttribute>()?.Theme ?? Application.GetType().GetCustomAttribute<ApplicationAttribute>()?.Theme);
            if (theme != 0) activity.SetTheme(theme);
            return activity;
        }

        // create, start, resume: each step only while the activity is not finishing
        void Run(Record r, Bundle saved)
        {
            HostActivities.Create(r.Activity, saved); r.State = State.Created;
            if (r.Activity.IsFinishing) return;
            HostActivities.Start(r.Activity, saved, false); r.State = State.Started;
            if (r.Activity.IsFinishing || r != stack[^1]) return;
            HostActivities.Resume(r.Activity); r.State = State.Resumed;
        }

        /// <summary>The home key (or the app asking for the home screen): the top activity pauses and stops, the process stays.</summary>
        public void Home()
        {
            var r = stack.LastOrDefault();
            if (r == null || r.State is State.Stopped or State.Created) return;
            if (r.State == State.Resumed) HostActivities.Pause(r.Activity);
            HostActivities.Stop(r.Activity); r.State = State.Stopped;
            Log.WriteLine("(home screen: the app is in the background)");
        }

        void Deliver(Record r, Intent intent)
        {
            if (r.State == State.Resumed) { HostActivities.Pause(r.Activity); r.State = State.Paused; }
            HostActivities.NewIntent(r.Activity, intent);
            Bring(r);
        }

        void Bring(Record r)
        {
            if (r.State == State.Stopped) HostActivities.Start(r.Activity, null, true);
            HostActivities.Resume(r.Activity); r.State = State.Resumed;
        }

        /// <summary>Ends an activity: a top one hands its result back and the one below comes forward.</summary>
        void Remove(Activity a)
        {
            var r = Find(a);
            if (r == null) return;
            bool wasTop = r == stack[^1];
            if (r.State == State.Resumed) { HostActivities.Pause(a); r.State = State.Paused; }
            stack.Remove(r);
            Sync();
            if (r.Caller != null && Find(r.Caller) != null) HostActivities.Result(r.Caller, r.RequestCode, a.ResultCode, a.ResultData);
            if (wasTop && stack.Count > 0 && !stack[^1].Activity.IsFinishing && outside?.Caller != stack[^1]) // not over another app
            {
                Log.WriteLine("<- " + stack[^1].Activity.GetType().Name);
                Bring(stack[^1]);
            }
            if (r.State != State.Stopped && r.State != State.Created) HostActivities.Stop(a);
            HostActivities.Destroy(a);
            if (stack.Count == 0) Log.WriteLine("(no activity left: the app is in the background)");
        }

        void Recreate(Activity a)
        {
            var r = Find(a);
            if (r == null) return;
            var saved = HostActivities.SaveState(a);
            if (r.State == State.Resumed) HostActivities.Pause(a);
            if (r.State != State.Stopped) HostActivities.Stop(a);
            HostActivities.Destroy(a);
            r.Activity = NewActivity(a.GetType(), a.Intent);
            Sync();
            Run(r, saved);
        }

        public void StartService(Intent intent)
        {
            var type = Resolve(intent, typeof(Service));
            if (type == null) { Log.WriteLine($"(no service of the app takes {Describe(intent)})"); return; }
            if (!services.TryGetValue(type, out var s))
            {
                services[type] = s = (Service)Create(type);
                s.OnCreate();
            }
            s.OnStartCommand(intent, StartCommandFlags.None, ++startId);
        }

        void StopService(Intent intent)
        {
            var type = Resolve(intent, typeof(Service));
            if (type != null && services.Remove(type, out var s)) s.OnDestroy();
        }

        /// <summary>Delivers a broadcast to the receiver it names, or to the registered and declared receivers of its action.</summary>
        public void SendBroadcast(Intent intent)
        {
            if (intent.ComponentType != null || intent.Component != null)
            {
                var type = Resolve(intent, typeof(BroadcastReceiver));
                if (type == null) Log.WriteLine($"(no receiver of the app takes {Describe(intent)})");
                else ((BroadcastReceiver)Create(type)).OnReceive(Application, intent);
                return;
            }
            List<(Context Owner, BroadcastReceiver Receiver, IntentFilter Filter)> registered;
            lock (HostRequests.Receivers) registered = HostRequests.Receivers.Where(r => r.Filter.HasAction(intent.Action)).ToList();
            foreach (var r in registered) r.Receiver.OnReceive(r.Owner, intent);
            foreach (var t in App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                         && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
                ((BroadcastReceiver)Create(t)).OnReceive(Application, intent);
        }

        /// <summary>The back key: to the topmost dialog if one shows, else to the top activity.</summary>
        public void Back()
        {
            if (outside != null) { Answer(null); return; }
            var dialog = Screen.TopDialog(Top);
            if (dialog != null)
            {
                if (!dialog.DispatchKeyEvent(new Android.Views.KeyEvent(Android.Views.KeyEventActions.Up, Android.Views.Keycode.Back)))
                    dialog.OnBackPressed();
                return;
            }
            var top = Top;
            if (top == null) return;
            if (!top.DispatchKeyEvent(new Android.Views.KeyEvent(Android.Views.KeyEventActions.Down, Android.Views.Keycode.Back)))
                top.OnBackPressed();
            top.DispatchKeyEvent(new Android.Views.KeyEvent(Android.Views.KeyEventActions.Up, Android.Views.Keycode.Back));
        }

        public static string Describe(Intent i) => string.Join(" ", new[] { i.Action, i.Data?.ToString(), i.Component?.ClassName }.Where(s => s != null));
    }

    /// <summary>The main thread's synchronization context: continuations are posted to the main looper, as on Android.</summary>
    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Handler handler = new(Looper.MainLooper);
        public override void Post(SendOrPostCallback d, object state) => handler.Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.MainLooper.IsCurrentThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            handler.Post(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() => this;
    }
}
