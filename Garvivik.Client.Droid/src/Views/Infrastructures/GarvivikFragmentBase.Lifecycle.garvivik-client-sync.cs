/*
 * Turns the Android fragment lifecycle callbacks into argument objects and Rx streams. Each
 * callback first calls the base implementation, then copies its "first call" flags into an args
 * object and clears them. It then hands the args to a lazily created Subject and, for some
 * callbacks, to a subclass Core hook. The create-through-pause flags without the InInstance suffix
 * are written to the saved-state bundle and read back in OnCreate, so they survive re-creation;
 * the InInstance flags start fresh on each new object. Early callbacks are timed through child
 * sessions of ProfilerSession, which OnResume arranges to close once CanCompleteProfilerSession
 * yields true.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public abstract partial class GarvivikFragmentBase
    {
        /// <summary>
        /// Each subject stays null until its observable property is first read, so a callback's
        /// `?.OnNext` does nothing when nobody has asked for that event. The constructor reads the
        /// resume and pause observables to build IsRunning, so those two subjects always exist.
        /// </summary>
        private Subject<FragmentOnAttachArgs>? _onAttach;
        private Subject<FragmentOnCreateArgs>? _onCreate;
        private Subject<FragmentOnViewCreatedArgs>? _onViewCreated;
        private Subject<FragmentOnActivityCreatedArgs>? _onActivityCreated;
        private Subject<FragmentOnStartArgs>? _onStart;
        private Subject<FragmentOnResumeArgs>? _onResume;
        private Subject<FragmentOnPauseArgs>? _onPause;
        private Subject<FragmentOnStopArgs>? _onStop;
        private Subject<FragmentOnDestroyViewArgs>? _onDestroyView;
        private Subject<FragmentOnDestroyArgs>? _onDestroy;
        private Subject<FragmentOnDetachArgs>? _onDetach;

        protected IObservable<FragmentOnAttachArgs> OnAttachAsObservable => _onAttach ?? (_onAttach = new Subject<FragmentOnAttachArgs>());

        protected IObservable<FragmentOnCreateArgs> OnCreateAsObservable => _onCreate ?? (_onCreate = new Subject<FragmentOnCreateArgs>());

        protected IObservable<FragmentOnViewCreatedArgs> OnViewCreatedAsObservable => _onViewCreated ?? (_onViewCreated = new Subject<FragmentOnViewCreatedArgs>());
        
        protected IObservable<FragmentOnActivityCreatedArgs> OnActivityCreatedAsObservable => _onActivityCreated ?? (_onActivityCreated = new Subject<FragmentOnActivityCreatedArgs>());

        /// <summary>
        /// The start, resume, pause and stop streams are public. The other streams can only be
        /// observed from subclasses.
        /// </summary>
        public IObservable<FragmentOnStartArgs> OnStartAsObservable => _onStart ?? (_onStart = new Subject<FragmentOnStartArgs>());

        public IObservable<FragmentOnResumeArgs> OnResumeAsObservable => _onResume ?? (_onResume = new Subject<FragmentOnResumeArgs>());

        public IObservable<FragmentOnPauseArgs> OnPauseAsObservable => _onPause ?? (_onPause = new Subject<FragmentOnPauseArgs>());

        public IObservable<FragmentOnStopArgs> OnStopAsObservable => _onStop ?? (_onStop = new Subject<FragmentOnStopArgs>());

        protected IObservable<FragmentOnDestroyViewArgs> OnDestroyViewAsObservable => _onDestroyView ?? (_onDestroyView = new Subject<FragmentOnDestroyViewArgs>());

        protected IObservable<FragmentOnDestroyArgs> OnDestroyAsObservable => _onDestroy ?? (_onDestroy = new Subject<FragmentOnDestroyArgs>());

        protected IObservable<FragmentOnDetachArgs> OnDetachAsObservable => _onDetach ?? (_onDetach = new Subject<FragmentOnDetachArgs>());

        public sealed override void OnAttach(Context context)
        {
            using var _ = ProfilerSession?.CreateChildSession("OnAttach", PlatformProfilerCategory.PlatformViewLifecycle);

            base.OnAttach(context);

            var args = new FragmentOnAttachArgs(context, _isFirstOnAttachInInstance);

            // Only the first attach on this object reports true. This flag is never saved to the
            // bundle, so a re-created fragment starts at true again.
            _isFirstOnAttachInInstance = false;

            _onAttach?.OnNext(args);
        }

        public sealed override void OnCreate(Bundle? savedInstanceState)
        {
            using var _ = ProfilerSession?.CreateChildSession("OnCreate", PlatformProfilerCategory.PlatformViewLifecycle);

            _.Profile("Base", () => base.OnCreate(savedInstanceState));

            // Restores the flags saved by OnSaveInstanceState before the args are built; a missing
            // key reads as false. Example: on first creation both flags are true. After a
            // re-creation the new object reads _isFirstOnCreate = false from the bundle, so it
            // gets IsFirstCall = false but IsFirstCallInInstance = true.
            if (savedInstanceState is not null)
            {
                _isFirstOnCreate = savedInstanceState.GetBoolean(nameof(_isFirstOnCreate));
                _isFirstOnViewCreated = savedInstanceState.GetBoolean(nameof(_isFirstOnViewCreated));
                _isFirstOnActivityCreated = savedInstanceState.GetBoolean(nameof(_isFirstOnActivityCreated));
                _isFirstOnStart = savedInstanceState.GetBoolean(nameof(_isFirstOnStart));
                _isFirstOnResume = savedInstanceState.GetBoolean(nameof(_isFirstOnResume));
                _isFirstOnPause = savedInstanceState.GetBoolean(nameof(_isFirstOnPause));
            }

            var args = new FragmentOnCreateArgs(savedInstanceState, _isFirstOnCreate, _isFirstOnCreateInInstance);

            // The flags are cleared before any hook or subscriber runs, so they are already false
            // even if a hook throws.
            _isFirstOnCreate = false;
            _isFirstOnCreateInInstance = false;

            // OnCreateCore runs before _onCreate emits, so application reinitialization has
            // finished by the time subscribers see the event.
            _.Profile("OnCreateCore", () => OnCreateCore(args));

            _.Profile("OnNext", () => _onCreate?.OnNext(args));
        }

        public sealed override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            using var _ = ProfilerSession?.CreateChildSession("OnViewCreated", PlatformProfilerCategory.PlatformViewLifecycle);

            _.Profile("Base", () => base.OnViewCreated(view, savedInstanceState));

            // Releases everything registered against a previous view before the new view is wired
            // up. OnDestroyView clears it as well.
            ViewCleanable.Clear();

            var args = new FragmentOnViewCreatedArgs(view, savedInstanceState, _isFirstOnViewCreated,
                    _isFirstOnViewCreatedInInstance);

            _isFirstOnViewCreated = false;
            _isFirstOnViewCreatedInInstance = false;

            // Here subscribers see the event before OnViewCreatedCore runs, the reverse of the
            // order in OnCreate.
            _.Profile("OnNext", () => _onViewCreated?.OnNext(args));

            _.Profile("OnViewCreatedCore", () => OnViewCreatedCore(args));
        }

        public sealed override void OnActivityCreated(Bundle savedInstanceState)
        {
            using var _ = ProfilerSession?.CreateChildSession("OnActivityCreated", PlatformProfilerCategory.PlatformViewLifecycle);

            base.OnActivityCreated(savedInstanceState);

            var args = new FragmentOnActivityCreatedArgs(savedInstanceState, _isFirstOnActivityCreated, _isFirstOnActivityCreatedInInstance);

            _isFirstOnActivityCreated = false;
            _isFirstOnActivityCreatedInInstance = false;

            _onActivityCreated?.OnNext(args);
        }

        public sealed override void OnStart()
        {
            using var _ = ProfilerSession?.CreateChildSession("OnStart", PlatformProfilerCategory.PlatformViewLifecycle);

            base.OnStart();

            var args = new FragmentOnStartArgs(_isFirstOnStart, _isFirstOnStartInInstance);

            _isFirstOnStart = false;
            _isFirstOnStartInInstance = false;

            _onStart?.OnNext(args);
        }

        public sealed override void OnResume()
        {
            using var _ = ProfilerSession?.CreateChildSession("OnResume", PlatformProfilerCategory.PlatformViewLifecycle);

            _.Profile("Base", () => base.OnResume());

            var args = new FragmentOnResumeArgs(_isFirstOnResume, _isFirstOnResumeInInstance);

            _isFirstOnResume = false;
            _isFirstOnResumeInInstance = false;

            _.Profile("OnResumeCore", () => OnResumeCore(args));

            _.Profile("OnNext", () => _onResume?.OnNext(args));

            // The subscription is made on a thread-pool task that is not awaited. Assigning to the
            // SerialDisposable disposes the listener from the previous resume, so only one
            // listener is live at a time. Once CanCompleteProfilerSession yields true, the session
            // is disposed and nulled, and later `ProfilerSession?.` calls produce no child
            // sessions.
            Task.Run(() =>
            {
                _profilerSessionCompletionListener.Disposable = CanCompleteProfilerSession
                    .Where(x => x)
                    .SubscribeWeakOnOriginalThread(x =>
                    {
                        ProfilerSession?.Dispose();
                        ProfilerSession = null;
                    });
            }).Forget();
        }

        /// <summary>
        /// From pause onward the callbacks are not profiled.
        /// </summary>
        public sealed override void OnPause()
        {
            base.OnPause();

            var args = new FragmentOnPauseArgs(_isFirstOnPause, _isFirstOnPauseInInstance);

            _isFirstOnPause = false;
            _isFirstOnPauseInInstance = false;

            // OnPauseCore runs before _onPause emits. IsRunning only turns false on that emission,
            // so InvokeViewAction still accepts actions during OnPauseCore.
            OnPauseCore(args);

            _onPause?.OnNext(args);
        }

        public sealed override void OnStop()
        {
            base.OnStop();

            // Stop, destroy-view, destroy and detach track only per-instance flags, and none of
            // them are persisted.
            var args = new FragmentOnStopArgs(_isFirstOnStopInInstance);

            _isFirstOnStopInInstance = false;

            _onStop?.OnNext(args);
        }

        /// <summary>
        /// Unlike the other callbacks this one is not sealed. An override must call base to keep
        /// the ViewCleanable clearing, the OnDestroyViewCore call and the _onDestroyView emission.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ViewCleanable.Clear();

            var args = new FragmentOnDestroyViewArgs(_isFirstOnDestroyViewInInstance);

            _isFirstOnDestroyViewInInstance = false;

            OnDestroyViewCore(args);

            _onDestroyView?.OnNext(args);
        }

        public sealed override void OnDestroy()
        {
            base.OnDestroy();

            var args = new FragmentOnDestroyArgs(_isFirstOnDestroyInInstance);

            _isFirstOnDestroyInInstance = false;

            // Emits before OnDestroyCore disposes LifetimeCleanable, which holds IsRunning and
            // ViewCleanable, so subscribers receive the destroy event before that disposal.
            _onDestroy?.OnNext(args);

            OnDestroyCore(args);
        }

        public sealed override void OnDetach()
        {
            base.OnDetach();

            var args = new FragmentOnDetachArgs(_isFirstOnDetachInInstance);

            _isFirstOnDetachInInstance = false;
            
            _onDetach?.OnNext(args);
        }

        /// <summary>
        /// Keys come from nameof on the fields, matching the reads in OnCreate. Only the
        /// create-through-pause flags without the InInstance suffix are stored.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutBoolean(nameof(_isFirstOnCreate), _isFirstOnCreate);
            outState.PutBoolean(nameof(_isFirstOnViewCreated), _isFirstOnViewCreated);
            outState.PutBoolean(nameof(_isFirstOnActivityCreated), _isFirstOnActivityCreated);
            outState.PutBoolean(nameof(_isFirstOnStart), _isFirstOnStart);
            outState.PutBoolean(nameof(_isFirstOnResume), _isFirstOnResume);
            outState.PutBoolean(nameof(_isFirstOnPause), _isFirstOnPause);
        }
    }
}
