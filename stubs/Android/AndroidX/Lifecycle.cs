// Stands in for AndroidX Lifecycle and Activity (AndroidX.Lifecycle, AndroidX.Activity,
// AndroidX.Activity.Result): lifecycle state kept and observers told on each move.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner : IJavaObject { Lifecycle Lifecycle { get; } }
    public interface ILifecycleObserver : IJavaObject { }
    public interface ILifecycleEventObserver : ILifecycleObserver { void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e); }
    public interface IDefaultLifecycleObserver : ILifecycleObserver
    {
        void OnCreate(ILifecycleOwner owner); void OnStart(ILifecycleOwner owner); void OnResume(ILifecycleOwner owner);
        void OnPause(ILifecycleOwner owner); void OnStop(ILifecycleOwner owner); void OnDestroy(ILifecycleOwner owner);
    }

    public abstract class Lifecycle : Java.Lang.Object
    {
        public abstract State CurrentState { get; }
        public abstract void AddObserver(ILifecycleObserver observer);
        public abstract void RemoveObserver(ILifecycleObserver observer);

        public sealed class State : Java.Lang.Object
        {
            State(string name, int order) { Name = name; Order = order; }
            public string Name { get; }
            internal int Order { get; }
            public static State Destroyed { get; } = new State("DESTROYED", 0);
            public static State Initialized { get; } = new State("INITIALIZED", 1);
            public static State Created { get; } = new State("CREATED", 2);
            public static State Started { get; } = new State("STARTED", 3);
            public static State Resumed { get; } = new State("RESUMED", 4);
            public bool IsAtLeast(State state) => Order >= state.Order;
            public override string ToString() => Name;
        }

        public sealed class Event : Java.Lang.Object
        {
            Event(string name, State target) { Name = name; TargetState = target; }
            public string Name { get; }
            public State TargetState { get; }
            public static Event OnCreate { get; } = new Event("ON_CREATE", State.Created);
            public static Event OnStart { get; } = new Event("ON_START", State.Started);
            public static Event OnResume { get; } = new Event("ON_RESUME", State.Resumed);
            public static Event OnPause { get; } = new Event("ON_PAUSE", State.Started);
            public static Event OnStop { get; } = new Event("ON_STOP", State.Created);
            public static Event OnDestroy { get; } = new Event("ON_DESTROY", State.Destroyed);
            public override string ToString() => Name;
        }
    }

    public class LifecycleRegistry : Lifecycle
    {
        readonly ILifecycleOwner owner;
        readonly List<ILifecycleObserver> observers = new();
        State state = State.Initialized;
        public LifecycleRegistry(ILifecycleOwner owner) { this.owner = owner; }
        public override State CurrentState => state;
        /// <summary>
        /// Adding an observer only appends it, so it hears nothing until the next event, and one
        /// added twice is called twice. AndroidX's registry first sends a new observer the events
        /// that bring it up to the current state, and ignores one already added.
        /// </summary>
        public override void AddObserver(ILifecycleObserver observer) => observers.Add(observer);
        public override void RemoveObserver(ILifecycleObserver observer) => observers.Remove(observer);

        public void HandleLifecycleEvent(Event e)
        {
            state = e.TargetState;
            foreach (var o in observers.ToArray())
            {
                // An observer that is a state-change observer gets only OnStateChanged here, even
                // if it is also a default observer. In AndroidX, an observer that is both gets the
                // default callback and then OnStateChanged.
                if (o is ILifecycleEventObserver eo) eo.OnStateChanged(owner, e);
                else if (o is IDefaultLifecycleObserver d)
                {
                    if (e == Event.OnCreate) d.OnCreate(owner); else if (e == Event.OnStart) d.OnStart(owner); else if (e == Event.OnResume) d.OnResume(owner);
                    else if (e == Event.OnPause) d.OnPause(owner); else if (e == Event.OnStop) d.OnStop(owner); else if (e == Event.OnDestroy) d.OnDestroy(owner);
                }
            }
        }
    }

    /// <summary>The whole app's lifecycle, moved by its activities (the host runner attaches it to the application):
    /// ON_START/ON_RESUME when the first activity starts/resumes; ON_PAUSE 700 ms after the last one pauses (so a
    /// switch between activities passes unseen), then ON_STOP once none is started.</summary>
    public sealed class ProcessLifecycleOwner : Java.Lang.Object, ILifecycleOwner, Android.App.Application.IActivityLifecycleCallbacks
    {
        public static ILifecycleOwner Get() => Instance;
        public static ProcessLifecycleOwner Instance { get; } = new ProcessLifecycleOwner();
        ProcessLifecycleOwner() { Registry = new LifecycleRegistry(this); delayedPause = () => { DispatchPauseIfNeeded(); DispatchStopIfNeeded(); }; }
        public LifecycleRegistry Registry { get; }
        public Lifecycle Lifecycle => Registry;

        int started, resumed;
        bool pauseSent = true, stopSent = true;
        Handler handler;
        readonly Action delayedPause;

        public static void Attach(Android.App.Application application)
        {
            Instance.handler = new Handler(Looper.MainLooper);
            application.RegisterActivityLifecycleCallbacks(Instance);
            Instance.Registry.HandleLifecycleEvent(Lifecycle.Event.OnCreate);
        }

        void DispatchPauseIfNeeded() { if (resumed == 0) { pauseSent = true; Registry.HandleLifecycleEvent(Lifecycle.Event.OnPause); } }
        void DispatchStopIfNeeded() { if (started == 0 && pauseSent) { Registry.HandleLifecycleEvent(Lifecycle.Event.OnStop); stopSent = true; } }

        public void OnActivityStarted(Android.App.Activity activity) { if (++started == 1 && stopSent) { Registry.HandleLifecycleEvent(Lifecycle.Event.OnStart); stopSent = false; } }
        public void OnActivityResumed(Android.App.Activity activity)
        {
            if (++resumed != 1) return;
            if (pauseSent) { Registry.HandleLifecycleEvent(Lifecycle.Event.OnResume); pauseSent = false; }
            else handler.RemoveCallbacks(delayedPause);
        }
        public void OnActivityPaused(Android.App.Activity activity) { if (--resumed == 0) handler.PostDelayed(delayedPause, 700); }
        public void OnActivityStopped(Android.App.Activity activity) { started--; DispatchStopIfNeeded(); }
        public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState) { }
        public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState) { }
        public void OnActivityDestroyed(Android.App.Activity activity) { }
    }

    /// <summary>
    /// Clear does nothing, since this store holds no view models. AndroidX's store clears each view
    /// model and drops it.
    /// </summary>
    public class ViewModelStore : Java.Lang.Object { public void Clear() { } }
    public interface IViewModelStoreOwner : IJavaObject { ViewModelStore ViewModelStore { get; } }
}

namespace AndroidX.Activity
{
    using AndroidX.Lifecycle;

    public abstract class OnBackPressedCallback : Java.Lang.Object
    {
        protected OnBackPressedCallback(bool enabled) { Enabled = enabled; }
        bool enabled;
        public virtual bool Enabled { get => enabled; set => enabled = value; }
        public abstract void HandleOnBackPressed();
        internal OnBackPressedDispatcher Dispatcher;
        public void Remove() => Dispatcher?.Remove(this);
    }

    public sealed class OnBackPressedDispatcher : Java.Lang.Object
    {
        readonly List<OnBackPressedCallback> callbacks = new();
        readonly Action fallback;
        public OnBackPressedDispatcher(Action fallback) { this.fallback = fallback; }
        public void AddCallback(OnBackPressedCallback callback) { callback.Dispatcher = this; callbacks.Add(callback); }
        /// <summary>
        /// The owner is ignored and the callback is live at once. In AndroidX it is enabled only
        /// while the owner is at least started, and it is removed when the owner is destroyed.
        /// </summary>
        public void AddCallback(ILifecycleOwner owner, OnBackPressedCallback callback) => AddCallback(callback);
        internal void Remove(OnBackPressedCallback callback) => callbacks.Remove(callback);

        /// <summary>The last added enabled callback handles back; without one the activity does.</summary>
        public void OnBackPressed()
        {
            for (int i = callbacks.Count - 1; i >= 0; i--)
                if (callbacks[i].Enabled) { callbacks[i].HandleOnBackPressed(); return; }
            fallback?.Invoke();
        }
    }

    public interface IOnBackPressedDispatcherOwner : ILifecycleOwner { OnBackPressedDispatcher OnBackPressedDispatcher { get; } }

    public class ComponentActivity : Android.App.Activity, ILifecycleOwner, IOnBackPressedDispatcherOwner, IViewModelStoreOwner
    {
        readonly LifecycleRegistry lifecycle;
        readonly List<(int Code, Result.ActivityResultLauncher Launcher)> launchers = new();
        int nextRequest = 0x10000;

        public ComponentActivity() { lifecycle = new LifecycleRegistry(this); OnBackPressedDispatcher = new OnBackPressedDispatcher(() => base.OnBackPressed()); }
        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { lifecycle = new LifecycleRegistry(this); OnBackPressedDispatcher = new OnBackPressedDispatcher(() => base.OnBackPressed()); }

        public AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle;
        public OnBackPressedDispatcher OnBackPressedDispatcher { get; }
        public ViewModelStore ViewModelStore { get; } = new ViewModelStore();
        public override void OnBackPressed() => OnBackPressedDispatcher.OnBackPressed();

        protected override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); lifecycle.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnCreate); }
        protected override void OnStart() { base.OnStart(); lifecycle.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnStart); }
        protected override void OnResume() { base.OnResume(); lifecycle.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnResume); }
        protected override void OnPause() { lifecycle.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnPause); base.OnPause(); }
        protected override void OnStop() { lifecycle.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnStop); base.OnStop(); }
        protected override void OnDestroy() { lifecycle.HandleLifecycleEvent(AndroidX.Lifecycle.Lifecycle.Event.OnDestroy); base.OnDestroy(); }

        /// <summary>
        /// Registration is accepted at any point of the lifecycle. AndroidX throws if the activity
        /// has already reached started.
        /// </summary>
        public Result.ActivityResultLauncher RegisterForActivityResult(Result.Contract.ActivityResultContract contract, Result.IActivityResultCallback callback)
        {
            var code = nextRequest++;
            var l = new Result.ActivityResultLauncher(this, code, contract, callback);
            launchers.Add((code, l));
            return l;
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            var l = launchers.Find(x => x.Code == requestCode).Launcher;
            if (l != null) l.Deliver(resultCode, data);
            else base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}

namespace AndroidX.Activity.Result
{
    public interface IActivityResultCallback : IJavaObject { void OnActivityResult(Java.Lang.Object result); }

    public sealed class ActivityResult : Java.Lang.Object
    {
        public ActivityResult(int resultCode, Intent data) { ResultCode = resultCode; Data = data; }
        public int ResultCode { get; }
        public Intent Data { get; }
    }

    public class ActivityResultLauncher : Java.Lang.Object
    {
        readonly Android.App.Activity activity;
        readonly int requestCode;
        readonly Contract.ActivityResultContract contract;
        readonly IActivityResultCallback callback;
        internal ActivityResultLauncher(Android.App.Activity activity, int requestCode, Contract.ActivityResultContract contract, IActivityResultCallback callback)
        { this.activity = activity; this.requestCode = requestCode; this.contract = contract; this.callback = callback; }
        public void Launch(Java.Lang.Object input) => activity.StartActivityForResult(contract.CreateIntent(activity, input), requestCode);
        internal void Deliver(Android.App.Result resultCode, Intent data) => callback.OnActivityResult(contract.ParseResult((int)resultCode, data));
        /// <summary>
        /// Unregister does nothing here, so the launcher stays in the activity's list and still
        /// gets results. AndroidX's unregister drops the registration.
        /// </summary>
        public void Unregister() { }
    }
}

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
        public abstract Intent CreateIntent(Context context, Java.Lang.Object input);
        public abstract Java.Lang.Object ParseResult(int resultCode, Intent intent);
    }

}
