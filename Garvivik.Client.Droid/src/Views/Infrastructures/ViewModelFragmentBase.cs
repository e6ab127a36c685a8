/*
 * Fragment base that creates a view model per instance and runs SetupView each time the view model
 * reports prepared while a view exists. It can also block touch, key and menu input until setup is
 * released. Every view is a wrapper layout that can swallow input. OnCreateCore either restores
 * saved state or initializes the view model. OnViewCreatedCore publishes the view that starts
 * setup, and OnDestroyView withdraws it. Save and restore bundles reach the view model as streams
 * through IViewStateLifecycle, and subscriptions made during setup live in SetupViewCleanable,
 * which is cleared on each re-setup and on view destruction.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using Garvivik.Client.Data;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public abstract class ViewModelFragmentBase<TFragmentArgs, TViewModel> : GarvivikFragmentBase<TFragmentArgs>, IViewStateLifecycle, IStringResourceResolver
        where TFragmentArgs : FragmentArgs
        where TViewModel : IViewModel
    {
        /// <summary>
        /// Emits the outgoing bundle in OnSaveInstanceState, after the base class has written to
        /// it.
        /// </summary>
        readonly Subject<Bundle> _saveInstanceState = new Subject<Bundle>();
        /// <summary>
        /// Emits only when the view model recognizes restore data in the saved bundle, in place of
        /// InitializeViewModel.
        /// </summary>
        readonly Subject<Bundle> _restoreInstanceState = new Subject<Bundle>();
        readonly ReactiveProperty<View?> _rootView = new ReactiveProperty<View?>(null);
        /// <summary>
        /// Builds the setup pipeline off the UI thread. OnViewCreatedCore waits on it, so the
        /// subscription exists before the first view is published.
        /// </summary>
        readonly Task _initialSubscriptions;

        /// <summary>
        /// Default release signal; it fires after every setup attempt, even one that throws.
        /// </summary>
        readonly Subject<Unit> _defaultBlockInteractionUntilObservable = new Subject<Unit>();

        protected ViewModelFragmentBase()
        {
            ViewModel = CreateViewModel(this).AddTo(LifetimeCleanable);
            _initialSubscriptions = Task.Run(() =>
            {
                // Runs setup only when Prepared is true and a non-null view exists. After both
                // have emitted, a change to either reruns it, for example a view recreated after
                // navigation with the view model still prepared.
                ViewModel.Prepared
                    .Where(x => x)
                    .CombineLatest(RootView, (_, view) => view)
                    .WhereNotNull()
                    .SubscribeWeakWithLogging(x =>
                    {
                        try
                        {
                            if (LifetimeCleanable.IsDisposed)
                                return;
                            
                            using (ProfilerSession?.Profile("SetupView", PlatformProfilerCategory.CustomViewLifecycle))
                            {
                                // Disposes the previous setup's subscriptions, including any
                                // pending release wait, before starting again.
                                SetupViewCleanable.Clear();
                                if (BlockInteractionUntilSetup)
                                {
                                    // This subscribes before SetupView and the finally block emits
                                    // afterwards. The default subject does not replay, so
                                    // subscribing first is what lets the default signal, sent
                                    // after SetupView returns, re-enable input.
                                    BlockInteractionUntilObservable
                                        .FirstAsync()
                                        .SubscribeWeakWithLogging(_ =>
                                        {
                                            var view = View as WrapperView;
                                            if (view is not null) view.InteractionsEnabled = true;
                                            CanCompleteProfilerSession.Value = true;
                                        })
                                        .AddTo(SetupViewCleanable);
                                }

                                SetupView(ViewModel, x);
                            }

                            if (!BlockInteractionUntilSetup)
                                CanCompleteProfilerSession.Value = true;
                        }
                        finally
                        {
                            _defaultBlockInteractionUntilObservable.OnNext(Unit.Default);
                        }
                    })
                    .AddTo(LifetimeCleanable);
            });
            // Stays false until setup finishes, or until the block is released when blocking is
            // on.
            CanCompleteProfilerSession.Value = false;
            SetupViewCleanable
                .AddTo(LifetimeCleanable);
            SetupViewLifecycleOwner = new LifecycleOwner(SetupViewCleanable);
        }

        [LayoutRes]
        protected abstract int LayoutResource { get; }

        protected abstract TViewModel CreateViewModel(IViewStateLifecycle lifecycle);

        protected abstract void InitializeViewModel(TViewModel viewModel, TFragmentArgs args);

        protected abstract void SetupView(TViewModel viewModel, View view);

        public TViewModel ViewModel { get; }
        protected IReadOnlyReactiveProperty<View?> RootView => _rootView;

        protected virtual bool RequireReloadOnResumed => true;
        
        /// <summary>
        /// Whether to block interaction until SetupView called.
        /// </summary>
        protected virtual bool BlockInteractionUntilSetup => true;

        /// <summary>
        /// Stream for completing BlockInteractionUntilSetup.
        /// If <see cref="BlockInteractionUntilSetup" /> is false, do nothing.
        /// </summary>
        protected virtual IObservable<Unit> BlockInteractionUntilObservable => _defaultBlockInteractionUntilObservable;

        protected CompositeCleanable SetupViewCleanable { get; } = new CompositeCleanable();
        protected ILifecycleOwner SetupViewLifecycleOwner { get; }

        protected override void OnCreateCore(FragmentOnCreateArgs args)
        {
            base.OnCreateCore(args);

            // Restoring and initializing exclude each other, so a restored view model is not
            // reinitialized from the fragment arguments.
            if (ViewModel.ContainsRestoreState(args.SavedInstanceState))
            {
                _restoreInstanceState.OnNext(args.SavedInstanceState!);
            }
            else
            {
                using (ProfilerSession?.Profile("InitializeViewModel", ProfilerCategory.Logics))
                    InitializeViewModel(ViewModel, TypedArguments);
            }
        }

        protected override void OnViewCreatedCore(FragmentOnViewCreatedArgs args)
        {
            base.OnViewCreatedCore(args);

            // Input is disabled before the view is published, so nothing can be tapped before
            // setup completes.
            if (BlockInteractionUntilSetup)
            {
                var view = View as WrapperView;
                if (view is not null) view.InteractionsEnabled = false;
            }
            
            // Blocks the UI thread until the background subscription task has finished.
            _initialSubscriptions.GetAwaiter().GetResult();
            _rootView.Value = View;
        }
        

        protected override void OnResumeCore(FragmentOnResumeArgs args)
        {
            base.OnResumeCore(args);

            // The first resume follows creation, which already initialized or restored the view
            // model, so only later resumes reload.
            if (args.IsFirstCallInInstance)
                return;
            
            if (RequireReloadOnResumed)
            {
                // When blocking is on, input stays off. Only the setup pipeline's release
                // subscription sets it back on.
                if (View is WrapperView w) w.InteractionsEnabled = !BlockInteractionUntilSetup;
                ViewModel.ReloadAsync().Forget();
            }
        }

        protected override void OnDestroyViewCore(FragmentOnDestroyViewArgs args)
        {
            base.OnDestroyViewCore(args);

            // Drops subscriptions tied to the destroyed view. The view model itself lives until
            // LifetimeCleanable is disposed.
            SetupViewCleanable.Clear();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // The hook runs before base saving and before subscribers see the bundle.
            PrepareSaveInstanceState();
            base.OnSaveInstanceState(outState);

            _saveInstanceState.OnNext(outState);
        }
        
        protected virtual void PrepareSaveInstanceState()
        {
        }

        public sealed override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // Assumes a non-null container. The inflated layout becomes the child of a
            // WrapperView, which every subclass gets because this method is sealed.
            return new WrapperView(container!.Context!, inflater, LayoutResource);
        }

        public sealed override void OnDestroyView()
        {
            // Cleared before base teardown, so the pipeline's null filter stops setup from running
            // on a dying view.
            _rootView.Value = null;
            
            base.OnDestroyView();
        }

        protected sealed override void RegisterOnViewResult<TResult>(Action<TResult> action)
        {
            // By default, result handlers wait for the view model to be prepared.
            RegisterOnViewResult(action, true);
        }

        protected sealed override void RegisterOnViewResult<TResult>(Func<TResult, Task> action)
        {
            RegisterOnViewResult(action, true);
        }

        protected void RegisterOnViewResult<TResult>(Action<TResult> action, bool waitViewModelPrepared) where TResult : ViewResult
        {
            if (waitViewModelPrepared)
                base.RegisterOnViewResult<TResult>(async result =>
                {
                    // Delivery is held until Prepared yields true, so the action never sees an
                    // unprepared view model.
                    await ViewModel.Prepared.FirstAsync(x => x);
                    action(result);
                });
            else
                base.RegisterOnViewResult(action);
        }

        protected void RegisterOnViewResult<TResult>(Func<TResult, Task> action, bool waitViewModelPrepared) where TResult : ViewResult
        {
            if (waitViewModelPrepared)
                base.RegisterOnViewResult<TResult>(async result =>
                {
                    await ViewModel.Prepared.FirstAsync(x => x);
                    await action(result);
                });
            else
                base.RegisterOnViewResult(action);
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // While input is blocked, a menu selection is reported as handled and goes nowhere.
            if (View is WrapperView v && !v.InteractionsEnabled)
                return true;
            
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Uses the runtime type's simple name, so instances of the same fragment type share a key.
        /// </summary>
        string IViewStateLifecycle.StateHolderKey => GetType().Name;
        IObservable<Bundle> IViewStateLifecycle.SaveInstanceState => _saveInstanceState;
        IObservable<Bundle> IViewStateLifecycle.RestoreInstanceState => _restoreInstanceState;
        IProfilerSession? IViewStateLifecycle.ProfilerSession => ProfilerSession;
        string IStringResourceResolver.Resolve([StringRes] int stringResourceId)
        {
            return ResolveStringResource(stringResourceId);
        }

        protected virtual string ResolveStringResource([StringRes] int stringResourceId)
        {
            // After lifetime disposal it returns an empty string instead of calling GetString.
            return LifetimeCleanable.IsDisposed ? "" : GetString(stringResourceId);
        }

        /// <summary>
        /// Root container whose flag decides whether events reach the inflated layout.
        /// </summary>
        class WrapperView : FrameLayout
        {
            public bool InteractionsEnabled { get; set; } = true;
            
            public WrapperView(Android.Content.Context context, LayoutInflater inflater, [LayoutRes] int resId) : base(context)
            {
                inflater.Inflate(resId, this);
            }

            public override bool DispatchTouchEvent(MotionEvent? e)
            {
                // Returning true marks the event as consumed, so children never receive it.
                if (!InteractionsEnabled)
                    return true;
                
                return base.DispatchTouchEvent(e);
            }

            public override bool DispatchKeyEvent(KeyEvent? e)
            {
                if (!InteractionsEnabled)
                    return true;
                
                return base.DispatchKeyEvent(e);
            }
        }
    }
}
