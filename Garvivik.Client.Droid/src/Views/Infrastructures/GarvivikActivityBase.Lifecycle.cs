/*
 * Turns each Android lifecycle callback into a call to overridable hooks plus an event on a lazily
 * created subject, so subclasses and observers see the same ordered sequence. Each event carries
 * two flags: whether it is the first such callback for this screen, which survives recreation
 * through the saved-state bundle for create, start, resume and pause, and whether it is the first
 * for this object. OnResume and OnPause switch IsRunning, which gates view actions in the main
 * partial. OnDestroy disposes the shared lifetime resources only after observers have been told.
 */
using System;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.Core.View;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Shared.Linq;
using ActionMode = AndroidX.AppCompat.View.ActionMode;
using ImageView = Android.Widget.ImageView;
using OldResult = Android.App.Result;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public abstract partial class GarvivikActivityBase
    {
        /// <summary>
        /// The subject exists only once someone reads this property, so an OnCreate raised before
        /// any access is never delivered; subjects keep no past events for late subscribers.
        /// </summary>
        protected IObservable<ActivityOnCreateArgs> OnCreateAsObservable => _onCreate ??= new Subject<ActivityOnCreateArgs>();
        private Subject<ActivityOnCreateArgs>? _onCreate;
        /// <summary>
        /// The non-instance flag is written to the bundle in OnSaveInstanceState and read back in
        /// OnCreate, while the instance flag always starts true on a new object: after a rotation
        /// the new instance reports IsFirst false but IsFirstInInstance true.
        /// </summary>
        private bool _isFirstOnCreate = true;
        private bool _isFirstOnCreateInInstance = true;

        public IObservable<ActivityOnStartArgs> OnStartAsObservable => _onStart ??= new Subject<ActivityOnStartArgs>();
        private Subject<ActivityOnStartArgs>? _onStart;
        private bool _isFirstOnStart = true;
        private bool _isFirstOnStartInInstance = true;

        public IObservable<ActivityOnResumeArgs> OnResumeAsObservable => _onResume ??= new Subject<ActivityOnResumeArgs>();
        private Subject<ActivityOnResumeArgs>? _onResume;
        private bool _isFirstOnResume = true;
        private bool _isFirstOnResumeInInstance = true;

        public IObservable<ActivityOnPauseArgs> OnPauseAsObservable => _onPause ??= new Subject<ActivityOnPauseArgs>();
        private Subject<ActivityOnPauseArgs>? _onPause;
        private bool _isFirstOnPause = true;
        private bool _isFirstOnPauseInInstance = true;

        public IObservable<ActivityOnStopArgs> OnStopAsObservable => _onStop ??= new Subject<ActivityOnStopArgs>();
        private Subject<ActivityOnStopArgs>? _onStop;
        /// <summary>
        /// Stop and destroy keep only a per-instance flag; nothing about them is persisted.
        /// </summary>
        private bool _isFirstOnStopInInstance = true;

        protected IObservable<ActivityOnDestroyArgs> OnDestroyAsObservable => _onDestroy ??= new Subject<ActivityOnDestroyArgs>();
        private Subject<ActivityOnDestroyArgs>? _onDestroy;
        private bool _isFirstOnDestroyInInstance = true;


        protected sealed override void OnCreate(Bundle? savedInstanceState)
        {
            using var session = ProfilerSession?.CreateChildSession("OnCreate", PlatformProfilerCategory.PlatformViewLifecycle);

            using (session?.Profile("OnCreate.SetTheme", ProfilerCategory.Logics))
            {
                // The splash theme is set only when the activity's manifest theme equals the
                // application's theme, and it has to happen before base.OnCreate so the window is
                // built with it.
                if (PackageManager!.GetActivityInfo(ComponentName!, PackageInfoFlags.Activities)!.ThemeResource ==
                    ApplicationInfo!.Theme)
                {
                    SetTheme(Resource.Style.SplashTheme);
                }
            }
            session.Profile("Base", () => base.OnCreate(savedInstanceState));

            // With no bundle this is a fresh start, so the field initializers (all true) stand.
            if (savedInstanceState != null)
            {
                _isFirstOnCreate = savedInstanceState.GetBoolean("_isFirstOnCreate");
                _isFirstOnStart = savedInstanceState.GetBoolean("_isFirstOnStart");
                _isFirstOnResume = savedInstanceState.GetBoolean("_isFirstOnResume");
                _isFirstOnPause = savedInstanceState.GetBoolean("_isFirstOnPause");
            }

            // The args are captured before the flags are cleared, so only this call reports
            // "first"; every later call sees false.
            var args = new ActivityOnCreateArgs(savedInstanceState, _isFirstOnCreate, _isFirstOnCreateInInstance);
            _isFirstOnCreate = false;
            _isFirstOnCreateInInstance = false;

            // Order matters: base setup in OnCreateCore runs before observers get the event, and
            // OnCreated runs last so subclasses can rely on both.
            session.Profile("OnCreateCore", () => OnCreateCore(args));
            session.Profile("OnNext", () => _onCreate?.OnNext(args));
            session.Profile("OnCreated", () => OnCreated(args));
        }

        protected sealed override void OnStart()
        {
            using var session = ProfilerSession?.CreateChildSession("OnStart", PlatformProfilerCategory.PlatformViewLifecycle);

            base.OnStart();

            var args = new ActivityOnStartArgs(_isFirstOnStart, _isFirstOnStartInInstance);
            _isFirstOnStart = false;
            _isFirstOnStartInInstance = false;

            // Unlike create and resume, observers are notified here before the subclass hook.
            session.Profile("OnNext", () => _onStart?.OnNext(args));
            session.Profile("OnStartedCore", () => OnStartedCore(args));
        }

        protected sealed override void OnResume()
        {
            using var session = ProfilerSession?.CreateChildSession("OnResume", PlatformProfilerCategory.PlatformViewLifecycle);

            session.Profile("Base", () => base.OnResume());

            var args = new ActivityOnResumeArgs(_isFirstOnResume, _isFirstOnResumeInInstance);
            _isFirstOnResume = false;
            _isFirstOnResumeInInstance = false;

            // IsRunning turns true before OnResumeCore, so view actions invoked from the hook are
            // not dropped by the IsRunning check in InvokeViewAction.
            session.Profile("IsRunning", () => _isRunning.Value = true);
            session.Profile("OnResumeCore", () => OnResumeCore(args));
            session.Profile("OnNext", () => _onResume?.OnNext(args));


            Task.Run(() =>
            {
                // Assigning to the SerialDisposable disposes the previous resume's subscription,
                // so only one listener exists; once CanCompleteProfilerSession is true the session
                // is disposed and nulled, after which every later
                // ProfilerSession?.CreateChildSession yields null.
                _profilerSessionCompletionListener.Disposable = CanCompleteProfilerSession
                    .Where(x => x)
                    .SubscribeWeakOnOriginalThread(x =>
                    {
                        ProfilerSession?.Dispose();
                        ProfilerSession = null;
                    });
            }).Forget();
        }

        protected sealed override void OnPause()
        {
            base.OnPause();

            var args = new ActivityOnPauseArgs(_isFirstOnPause, _isFirstOnPauseInInstance);
            _isFirstOnPause = false;
            _isFirstOnPauseInInstance = false;

            // From here until the next resume, InvokeViewAction and InvokeViewActionAsync ignore
            // every action.
            _isRunning.Value = false;

            _onPause?.OnNext(args);
        }

        protected sealed override void OnStop()
        {
            base.OnStop();

            var args = new ActivityOnStopArgs(_isFirstOnStopInInstance);
            _isFirstOnStopInInstance = false;

            _onStop?.OnNext(args);
        }

        protected sealed override void OnDestroy()
        {
            base.OnDestroy();

            var args = new ActivityOnDestroyArgs(_isFirstOnDestroyInInstance);
            _isFirstOnDestroyInInstance = false;

            _onDestroy?.OnNext(args);
            // Observers run before OnDestroyCore disposes LifetimeCleanable, so they still see
            // live resources.
            OnDestroyCore(args);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // These keys must match the ones read in OnCreate; only the four cross-instance flags
            // are saved.
            outState.PutBoolean("_isFirstOnCreate", _isFirstOnCreate);
            outState.PutBoolean("_isFirstOnStart", _isFirstOnStart);
            outState.PutBoolean("_isFirstOnResume", _isFirstOnResume);
            outState.PutBoolean("_isFirstOnPause", _isFirstOnPause);
        }
    }
}
