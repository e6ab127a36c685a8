// Stands in for the Android host: Android.App of Mono.Android. Applications, activities, services
// and dialogs get their lifecycle calls from the host runner; notifications and alarms are
// recorded by the managers, not shown or fired by a system.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The running application (set when the host creates it).</summary>
        public static Context Context { get; set; }

        readonly List<IActivityLifecycleCallbacks> lifecycleCallbacks = new();
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => lifecycleCallbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => lifecycleCallbacks.Remove(callback);
        internal void Dispatch(Action<IActivityLifecycleCallbacks> call) { foreach (var c in lifecycleCallbacks.ToArray()) call(c); }

        public virtual void OnCreate() { Context ??= this; }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnConfigurationChanged(Content.Res.Configuration newConfig) { }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [Register("android/app/Activity", DoNotGenerateAcw = true)]
    public class Activity : ContextThemeWrapper
    {
        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Intent Intent { get; set; } = new Intent();
        public Application Application => Application.Context as Application;
        public Window Window => window ??= new Window(this);
        Window window;
        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public View CurrentFocus => Window.CurrentFocus;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; internal set; }
        public virtual string Title { get; set; }
        public virtual Java.Lang.ICharSequence TitleFormatted { get => Title == null ? null : new Java.Lang.String(Title); set => Title = value?.ToString(); }
        public void SetTitle(int titleId) => Title = GetString(titleId);
        /// <summary>The launcher activity is its task's root; any other activity sits above another one.</summary>
        public bool IsTaskRoot => HostActivities.Running.Count == 0 || HostActivities.Running[0] == this;
        public ComponentName ComponentName => new ComponentName(this, GetType());
        /// <summary>
        /// Always null in this stub; on Android it is the window's action bar when the theme
        /// provides one.
        /// </summary>
        public virtual ActionBar ActionBar => null;
        /// <summary>
        /// Always null here, while Android builds this intent from the parent activity declared in
        /// the manifest.
        /// </summary>
        public virtual Intent ParentActivityIntent => null;
        /// <summary>
        /// A fixed 1 in this stub; on Android it is the id the system assigned to the activity's
        /// task.
        /// </summary>
        public int TaskId => 1;
        public Activity Parent => null;

        /// <summary>The result the activity sets for its caller (read by the host runner).</summary>
        public Result ResultCode { get; private set; } = Result.Canceled;
        public Intent ResultData { get; private set; }
        public void SetResult(Result resultCode) { ResultCode = resultCode; ResultData = null; }
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { IsDestroyed = true; }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnUserLeaveHint() { }
        protected virtual void OnTitleChanged(Java.Lang.ICharSequence title, Graphics.Color color) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Content.Res.Configuration newConfig) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnDetachedFromWindow() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        /// <summary>
        /// Always finishes and returns true here; Android's OnNavigateUp returns false without
        /// finishing when there is no parent activity intent.
        /// </summary>
        public virtual bool OnNavigateUp() { Finish(); return true; }
        /// <summary>
        /// Back runs OnBackPressed on key down in this stub; Android only starts tracking Back on
        /// key down and calls OnBackPressed when the key goes up.
        /// </summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) { OnBackPressed(); return true; } return false; }
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev) || OnTouchEvent(ev);
        public virtual bool DispatchKeyEvent(KeyEvent e) => (CurrentFocus?.DispatchKeyEvent(e) ?? false) || (e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e));

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);
        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => Window.AddContentView(view, @params);
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public View FindViewById(int id) => Window.FindViewById<View>(id);

        public virtual void Finish() { IsFinishing = true; HostActivities.Finished(this); }
        public void FinishAndRemoveTask() => Finish();
        public void Recreate() => HostActivities.Recreate(this);
        /// <summary>
        /// Nothing moves and the result is always true here; on Android, with nonRoot false, the
        /// call does nothing and returns false unless the activity is its task's root.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) => true;
        /// <summary>
        /// An empty body here, unlike Android, where it has OnCreateOptionsMenu and
        /// OnPrepareOptionsMenu called again to rebuild the menu.
        /// </summary>
        public virtual void InvalidateOptionsMenu() { }
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }
        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => HostRequests.Add(HostRequestKind.StartActivityForResult, this, intent, requestCode);
        /// <summary>
        /// The options bundle is ignored in this stub.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode, Bundle options) => StartActivityForResult(intent, requestCode);
        public virtual void OverridePendingTransition(int enterAnim, int exitAnim) { }
        /// <summary>
        /// No permission dialog appears here: the result is posted to the main looper with each
        /// permission's current CheckSelfPermission state, while Android asks the user first and
        /// grants or denies from the answer.
        /// </summary>
        public virtual void RequestPermissions(string[] permissions, int requestCode) => new Handler(Looper.MainLooper).Post(() =>
            OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(permissions, p => CheckSelfPermission(p))));
        /// <summary>
        /// Always false in this stub; Android returns true after the user has denied the permission
        /// without choosing not to be asked again.
        /// </summary>
        public virtual bool ShouldShowRequestPermissionRationale(string permission) => false;

        // The steps as the host runner drives them (through HostActivities).
        // As Android gives an activity its platform context (attachBaseContext) before onCreate.
        internal void HostAttach() => AttachBaseContext(new HostBaseContext());
        internal void HostCreate(Bundle saved) => OnCreate(saved);
        internal void HostStart(Bundle saved, bool restart)
        {
            if (restart) OnRestart();
            OnStart();
            if (restart) return;
            if (saved != null) OnRestoreInstanceState(saved);
            OnPostCreate(saved);
        }
        // As Android adds the window's decor view to the window manager after the first resume (and removes it after destroy), its views are attached to the window from then on.
        internal void HostResume() { OnResume(); OnPostResume(); Window.DecorView.DispatchAttachedToWindow(true); OnWindowFocusChanged(true); }
        internal void HostPause() { OnWindowFocusChanged(false); OnPause(); }
        internal void HostStop() => OnStop();
        internal void HostSave(Bundle outState) => OnSaveInstanceState(outState);
        internal void HostDestroy() { OnDestroy(); IsDestroyed = true; Window.DecorView.DispatchAttachedToWindow(false); }
        internal void HostNewIntent(Intent intent) => OnNewIntent(intent);
        internal void HostResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>The activities the host has made, and what they asked of it; the lifecycle steps
    /// the host runner drives (each calls the activity's own step, then the application's callbacks).</summary>
    public static class HostActivities
    {
        public static readonly List<Activity> Running = new();
        public static event Action<Activity> FinishRequested;
        public static event Action<Activity> RecreateRequested;
        internal static void Finished(Activity a) => FinishRequested?.Invoke(a);
        internal static void Recreate(Activity a) => RecreateRequested?.Invoke(a);

        static void Dispatch(Action<Application.IActivityLifecycleCallbacks> call) => (Application.Context as Application)?.Dispatch(call);
        public static void Create(Activity a, Bundle saved)
        {
            if (a.BaseContext == null) a.HostAttach();
            a.HostCreate(saved);
            Dispatch(c => c.OnActivityCreated(a, saved));
        }
        public static void Start(Activity a, Bundle saved, bool restart)
        {
            a.HostStart(saved, restart);
            Dispatch(c => c.OnActivityStarted(a));
        }
        public static void Resume(Activity a) { a.HostResume(); Dispatch(c => c.OnActivityResumed(a)); }
        public static void Pause(Activity a) { a.HostPause(); Dispatch(c => c.OnActivityPaused(a)); }
        public static void Stop(Activity a) { a.HostStop(); Dispatch(c => c.OnActivityStopped(a)); }
        public static Bundle SaveState(Activity a) { var b = new Bundle(); a.HostSave(b); Dispatch(c => c.OnActivitySaveInstanceState(a, b)); return b; }
        public static void Destroy(Activity a) { a.HostDestroy(); Dispatch(c => c.OnActivityDestroyed(a)); }
        public static void NewIntent(Activity a, Intent intent) => a.HostNewIntent(intent);
        public static void Result(Activity a, int requestCode, Result resultCode, Intent data) => a.HostResult(requestCode, resultCode, data);
    }

    public sealed class PersistableBundle : Java.Lang.Object { }

    /// <summary>A back stack of intents, started together; parents come from the manifest's ParentActivity.</summary>
    public sealed class TaskStackBuilder : Java.Lang.Object
    {
        readonly Context context;
        readonly List<Intent> intents = new();
        TaskStackBuilder(Context context) { this.context = context; }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);
        public TaskStackBuilder AddNextIntent(Intent nextIntent) { intents.Add(nextIntent); return this; }

        public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent)
        {
            var at = intents.Count;
            var type = nextIntent.Component == null ? null : Java.Lang.Class.ForName(nextIntent.Component.ClassName).Type;
            for (var parent = ParentOf(type); parent != null; parent = ParentOf(parent))
                intents.Insert(at, new Intent(context, parent));
            intents.Add(nextIntent);
            return this;
        }

        static Type ParentOf(Type activity)
            => activity == null ? null : ((ActivityAttribute)Attribute.GetCustomAttribute(activity, typeof(ActivityAttribute)))?.ParentActivity;

        public int IntentCount => intents.Count;
        public Intent EditIntentAt(int index) => intents[index];
        public Intent[] GetIntents() => intents.ToArray();
        public void StartActivities() => context.StartActivities(GetIntents());
        public void StartActivities(Bundle options) => StartActivities();
    }

    [Register("android/app/Service", DoNotGenerateAcw = true)]
    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Application Application => Application.Context as Application;
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        /// <summary>
        /// An override that skips the base call keeps the foreground notification in this stub,
        /// while Android removes it whenever the service is destroyed.
        /// </summary>
        public virtual void OnDestroy() => StopForeground(true);
        public virtual void OnTaskRemoved(Intent rootIntent) { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
        public bool Stopped { get; private set; }
        /// <summary>
        /// Only sets Stopped here; on Android the system stops the service and calls OnDestroy.
        /// </summary>
        public void StopSelf() => Stopped = true;
        /// <summary>
        /// The startId is ignored here, whereas Android stops the service only when startId is the
        /// most recent start it received.
        /// </summary>
        public void StopSelf(int startId) => Stopped = true;
        public Notification ForegroundNotification { get; private set; }
        int foregroundId;
        // As the system does: a foreground service's notification is posted under its id (the app's Notify of that id
        // updates it), and is removed by StopForeground(remove) or when the service is destroyed.
        public void StartForeground(int id, Notification notification) { ForegroundNotification = notification; foregroundId = id; NotificationManager.FromContext(this).Notify(id, notification); }
        public void StartForeground(int id, Notification notification, Content.PM.ForegroundService type) => StartForeground(id, notification);
        public void StopForeground(bool removeNotification) { if (removeNotification && ForegroundNotification != null) NotificationManager.FromContext(this).Cancel(foregroundId); ForegroundNotification = null; }
        public void StopForeground(StopForegroundFlags flags) => StopForeground(flags.HasFlag(StopForegroundFlags.Remove));
    }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { None = 0, Redelivery = 1, Retry = 2 }
    [Flags] public enum StopForegroundFlags { Detach = 2, Remove = 1 }

    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract string Title { get; set; }
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public abstract void Show();
        public abstract void Hide();
    }

    // Manifest declarations, read by the host runner.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Immersive { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool ResizeableActivity { get; set; }
        public bool HardwareAccelerated { get; set; }
        public Type ParentActivity { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public Content.PM.DocumentLaunchMode DocumentLaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Permission { get; set; }
        public string Process { get; set; }
        public bool DirectBootAware { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public Type BackupAgent { get; set; }
        public bool Debuggable { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool ExtractNativeLibs { get; set; }
        public bool ResizeableActivity { get; set; }
        public string NetworkSecurityConfig { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataPathPattern { get; set; }
        public string[] DataSchemes { get; set; }
        public string[] DataHosts { get; set; }
        public string[] DataMimeTypes { get; set; }
        public int Priority { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute
    {
        public UsesPermissionAttribute() { }
        public UsesPermissionAttribute(string name) { Name = name; }
        public string Name { get; set; }
    }
}

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { SetTheme(themeResId); }
        public ContextThemeWrapper(Context @base, Content.Res.Resources.Theme theme) : base(@base) { Theme.SetTo(theme); }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Content
{
    [Register("android/content/ContextWrapper", DoNotGenerateAcw = true)]
    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context BaseContext { get; private set; }
        /// <summary>
        /// Replaces any earlier base context in this stub, while Android's ContextWrapper throws
        /// IllegalStateException when a base context is already set.
        /// </summary>
        protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }
    }

    /// <summary>The platform context under an activity (Android's ContextImpl): resources, services and storage, as every context here has them.</summary>
    internal sealed class HostBaseContext : Context { }
}
