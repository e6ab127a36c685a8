/*
 * An abstract Android activity base that owns a view model, drives its setup, and keeps touch
 * input blocked until the view is ready. The view model is built on a thread-pool task in the
 * constructor, and the ViewModel property waits on that task when OnCreateCore first reads it.
 * OnCreateCore initializes the model unless saved state can restore it, sets the layout and
 * toolbar, and OnCreated runs SetupView each time Prepared emits true. Save and restore callbacks
 * are republished as observables through IViewStateLifecycle, and view results can be held back
 * until the model is prepared.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using AndroidX.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary> ViewModel ビューモデルを持っているActivity </summary>
    public abstract class ViewModelActivityBase<TActivityArgs, TViewModel> : GarvivikActivityBase<TActivityArgs>, IViewStateLifecycle, IStringResourceResolver
        where TActivityArgs : ActivityArgs
        where TViewModel : IViewModel
    {
        /// <summary>
        /// Started in the constructor; reading ViewModel blocks on Result, so the first read on the
        /// UI thread can stall until CreateViewModel returns.
        /// </summary>
        private readonly Task<TViewModel> _viewModelTask;
        /// <summary>
        /// Pushes each OnSaveInstanceState bundle to subscribers of
        /// IViewStateLifecycle.SaveInstanceState.
        /// </summary>
        private readonly Subject<Bundle> _saveInstanceState = new();
        /// <summary>
        /// Pushes each OnRestoreInstanceState bundle to subscribers of
        /// IViewStateLifecycle.RestoreInstanceState.
        /// </summary>
        private readonly Subject<Bundle> _restoreInstanceState = new();
        /// <summary>
        /// Emitted in the finally block of every setup pass; it is the unblock signal unless a
        /// subclass overrides BlockInteractionUntilObservable.
        /// </summary>
        private readonly Subject<Unit> _defaultBlockInteractionUntilObservable = new();

        /// <summary> SetupView中で生存する寿命 </summary>
        protected CompositeCleanable SetupViewCleanable { get; } = new();

        /// <summary> 明示的にSetupView中で生存しているライフサイクルの管理 </summary>
        protected ILifecycleOwner SetupViewLifecycleOwner { get; }

        /// <summary>
        /// A value of zero makes OnCreateCore skip SetContentView, so the subclass must set its own
        /// content.
        /// </summary>
        [LayoutRes]
        protected abstract int LayoutResource { get; }

        /// <summary> ツールバーの種類 </summary>
        protected abstract ToolbarType ToolbarType { get; }

        /// <summary> ViewModel </summary>
        public TViewModel ViewModel => _viewModelTask.Result;

        /// <summary> 画面遷移で戻ったごとにViewModelを現在の状態と同期するかどうか </summary>
        protected virtual bool RequireReloadOnResumed => true;

        /// <summary> SetupViewReadyになるまでロックに入るかどうか </summary>
        protected virtual bool BlockInteractionUntilSetup => true;

        /// <summary> ActivityのViewインタラクション開放可能を通知するObservable </summary>
        protected virtual IObservable<Unit> BlockInteractionUntilObservable => _defaultBlockInteractionUntilObservable;

        protected ViewModelActivityBase()
        {
            // CreateViewModel runs off the UI thread with this activity as its lifecycle, and the
            // result is added to LifetimeCleanable so it is cleaned up with the activity.
            _viewModelTask = Task.Run(() =>
            {
                return CreateViewModel(this).AddTo(LifetimeCleanable);
            });
            // Nesting SetupViewCleanable in LifetimeCleanable ends the subscriptions of the last
            // SetupView pass along with the activity, even if no later pass clears them.
            SetupViewCleanable.AddTo(LifetimeCleanable);
            SetupViewLifecycleOwner = new LifecycleOwner(SetupViewCleanable);

            // Profiler session completion is withheld until setup unblocks interaction, or until
            // setup finishes when blocking is off.
            CanCompleteProfilerSession.Value = false;
        }

        protected abstract TViewModel CreateViewModel(IViewStateLifecycle lifecycle);

        protected abstract void InitializeViewModel(TViewModel viewModel, TActivityArgs args);

        protected abstract void OnViewCreated();

        protected abstract void SetupView(TViewModel viewModel);

        protected override void OnCreateCore(ActivityOnCreateArgs args)
        {
            using var session = ProfilerSession?.CreateChildSession("ViewModelActivityBase.OnCreateCore", PlatformProfilerCategory.CustomViewLifecycle);

            base.OnCreateCore(args);

            // ViewModel作成
            var viewModel = ViewModel;
            // When the saved bundle holds state the model can restore, InitializeViewModel is
            // skipped so the launch arguments don't overwrite restored state.
            if (!viewModel.ContainsRestoreState(args.SavedInstanceState))
            {
                using (session?.Profile("InitializeViewModel", ProfilerCategory.Logics))
                {
                    InitializeViewModel(viewModel, Arguments);
                }
            }

            // デフォルトLayout設定
            if (LayoutResource != 0)
            {
                using (session?.Profile("SetContentView", ProfilerCategory.Logics))
                {
                    SetContentView(LayoutResource);
                }
            }

            // ツールバー設定
            using (session?.Profile("SetupToolbar", ProfilerCategory.Logics))
            {
                SetupToolbar();
            }

            // OnViewCreated
            using (session?.Profile("OnViewCreated", PlatformProfilerCategory.CustomViewLifecycle))
            {
                OnViewCreated();
            }

            // ブロックインタラクション設定
            if (BlockInteractionUntilSetup)
            {
                // The window ignores touches from here until the unblock subscription made in
                // OnCreated clears this flag.
                Window!.AddFlags(WindowManagerFlags.NotTouchable);
            }
        }

        protected override void OnCreated(ActivityOnCreateArgs args)
        {
            base.OnCreated(args);

            // モデルが準備でき次第SetupView
            ViewModel.Prepared
                .Where(x => x)
                .SubscribeWeakWithLogging(_ =>
                {
                    try
                    {
                        // Prepared can emit after the activity is destroyed; setup is then skipped
                        // entirely.
                        if (IsDestroyed)
                            return;

                        using (ProfilerSession?.Profile("SetupView", PlatformProfilerCategory.CustomViewLifecycle))
                        {
                            // Disposes the previous pass's subscriptions, so a repeated Prepared
                            // true does not stack handlers from earlier SetupView calls.
                            SetupViewCleanable.Clear();

                            // BlockInteractionUntilSetupがtrueならSetupViewの更新処理が起きなくなるまで待つ
                            if (BlockInteractionUntilSetup)
                            {
                                // Subscribed before SetupView runs, so the default subject's
                                // emission in the finally block reaches it; FirstAsync reacts to
                                // one signal only, and an override can delay unblocking until its
                                // own observable emits.
                                BlockInteractionUntilObservable
                                    .FirstAsync()
                                    .SubscribeWeakWithLogging(__ =>
                                    {
                                        Window?.ClearFlags(WindowManagerFlags.NotTouchable);
                                        CanCompleteProfilerSession.Value = true;
                                    })
                                    .AddTo(SetupViewCleanable);
                            }

                            // SetupView
                            SetupView(ViewModel);
                        }

                        // BlockInteractionUntilSetupではないなら直ぐに完了できる
                        if (!BlockInteractionUntilSetup)
                        {
                            CanCompleteProfilerSession.Value = true;
                        }
                    }
                    finally
                    {
                        // Because this sits in finally, the default unblock signal fires even when
                        // SetupView throws, so the window does not stay untouchable.
                        _defaultBlockInteractionUntilObservable.OnNext(Unit.Default);
                    }
                })
                .AddTo(LifetimeCleanable);
        }

        protected sealed override void OnResumeCore(ActivityOnResumeArgs args)
        {
            base.OnResumeCore(args);

            // The first resume follows OnCreate, which has already set up the view, so reloading
            // applies only to later resumes.
            if (args.IsFirstCallInInstance)
                return;

            // ブロックインタラクション設定
            if (RequireReloadOnResumed)
            {
                if (BlockInteractionUntilSetup)
                {
                    // Touch is blocked again during the reload; only an unblock signal handled in
                    // a setup pass clears the flag.
                    Window!.AddFlags(WindowManagerFlags.NotTouchable);
                }

                // The reload task is not awaited, so OnResumeCore returns immediately.
                ViewModel.ReloadAsync().Forget();
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Runs before the base call and before subscribers receive outState, giving the
            // subclass a chance to finish its state first.
            PrepareSaveInstanceState();
            base.OnSaveInstanceState(outState);
            // Subscribers write into the same bundle after the base class has filled it.
            _saveInstanceState.OnNext(outState);
        }

        /// <summary> 次回に備えてInstanceStateの完成準備をする </summary>
        protected virtual void PrepareSaveInstanceState()
        {
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            _restoreInstanceState.OnNext(savedInstanceState);
        }

        // コードジェネレータで拾わせたい時の指定方法
        [SuppressMessage("CodeCracker", "CC0022:Argument 'waitViewModelPrepared' should be explicitly provided")]
        protected sealed override void RegisterOnViewResult<TResult>(Action<TResult> action)
        {
            // The single-argument overload always waits for the prepared model.
            RegisterOnViewResult(action, true);
        }

        // コードジェネレータで拾わせたい時の指定方法
        [SuppressMessage("CodeCracker", "CC0022:Argument 'waitViewModelPrepared' should be explicitly provided")]
        protected sealed override void RegisterOnViewResult<TResult>(Func<TResult, Task> action)
        {
            RegisterOnViewResult(action, true);
        }

        protected void RegisterOnViewResult<TResult>(Action<TResult> action, bool waitViewModelPrepared) where TResult : ViewResult
        {
            if (waitViewModelPrepared)
            {
                // Wraps the action so that each delivered result waits for the next true value
                // from Prepared before the action runs.
                base.RegisterOnViewResult<TResult>(async result =>
                {
                    await ViewModel.Prepared
                        .Where(x => x)
                        .FirstAsync();
                    action(result);
                });
            }
            else
            {
                // Registered without waiting, so the action may run before the model is prepared.
                base.RegisterOnViewResult(action);
            }
        }

        protected void RegisterOnViewResult<TResult>(Func<TResult, Task> action, bool waitViewModelPrepared) where TResult : ViewResult
        {
            if (waitViewModelPrepared)
            {
                base.RegisterOnViewResult<TResult>(async result =>
                {
                    // The same wait as the Action overload, with the async action awaited after
                    // the wait completes.
                    await ViewModel.Prepared
                        .Where(x => x)
                        .FirstAsync();
                    await action(result);
                });
            }
            else
            {
                // Registered without waiting, so the async action may run before the model is
                // prepared.
                base.RegisterOnViewResult(action);
            }
        }

        private void SetupToolbar()
        {
            // Only Back and Close configure the toolbar, and the layout must contain
            // Resource.Id.toolbar; any other type leaves the action bar untouched.
            if (ToolbarType is ToolbarType.Back or ToolbarType.Close)
            {
                var toolbar = FindViewById<GarvivikToolbar>(Resource.Id.toolbar)!;
                SetSupportActionBar(toolbar);
                SupportActionBar!.SetDisplayHomeAsUpEnabled(true);
                if (ToolbarType == ToolbarType.Close)
                {
                    // Close differs from Back only in swapping the up indicator for the close
                    // icon.
                    SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_close);
                }
            }
        }

        /// <summary>
        /// The key is the runtime class name, so every instance of the same activity type shares
        /// it.
        /// </summary>
        string IViewStateLifecycle.StateHolderKey => GetType().Name;

        IObservable<Bundle> IViewStateLifecycle.SaveInstanceState => _saveInstanceState;

        IObservable<Bundle> IViewStateLifecycle.RestoreInstanceState => _restoreInstanceState;

        IProfilerSession? IViewStateLifecycle.ProfilerSession => ProfilerSession;

        string IStringResourceResolver.Resolve([StringRes] int stringResourceId)
        {
            // After destruction an empty string is returned and GetString is not called.
            return IsDestroyed ? "" : GetString(stringResourceId);
        }
    }
}
