/*
 * Base fragment that runs user-triggered work only while resumed, routes activity and dialog
 * results to handlers by result type, and maps menu item ids to registered actions. IsRunning is
 * built from the resume and pause streams declared in the lifecycle part of this class.
 * InvokeViewAction checks IsRunning and runs work through the application's AntiMultiOperation,
 * and menu actions pass through it. LifetimeCleanable holds per-object resources and ViewCleanable
 * holds per-view ones; LifetimeCleanable is disposed on destroy or on Cleanup. OnCreateCore may
 * block to reinitialize the application and shuts it down if that fails.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Android.App;
using AndroidX.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Activity = Android.App.Activity;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public abstract partial class GarvivikFragmentBase : Fragment, IAvoidNotAttachedFragment, IDialogResultReceiver,
        IViewActionInvoker, IViewResultHandler, IViewCaller, ICleanable
    {
        /// <summary>
        /// Disposed in both OnDestroyCore and Cleanup. It holds ViewCleanable, IsRunning and the
        /// profiler completion listener.
        /// </summary>
        protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();

        /// <summary>
        /// Cleared, not disposed, on each view creation and destruction, so the same instance is
        /// reused across views of one fragment.
        /// </summary>
        protected CompositeCleanable ViewCleanable { get; } = new CompositeCleanable();

        protected abstract bool RequireApplicationStarted { get; }
    
        public abstract override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState);

        protected ILifecycleOwner ViewLifecycleOwner { get; }

        /// <summary>
        /// Uses the application's forced system theme when the host is not a GarvivikActivityBase,
        /// including when there is no host activity.
        /// </summary>
        protected IThemeProvider CurrentTheme => Activity is GarvivikActivityBase activity
            ? activity.GarvivikTheme
            : PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;

        protected virtual bool WaitForCalendarInitialize { get; } = true;

        /// <summary>
        /// Created in the constructor and set to null when the OnResume listener fires, which is
        /// why every caller uses `?.`.
        /// </summary>
        protected IProfilerSession? ProfilerSession { get; set; }

        public IReadOnlyReactiveProperty<bool> IsRunning { get; }

        public new Context? Context => base.Context;

        public new FragmentActivity? Activity => base.Activity;

        public new Resources? Resources
        {
            get
            {
                // Returns null when detached instead of reaching base.Resources.
                if (!this.IsAttached()) return null;

                return base.Resources;
            }
        }

        /// <summary>
        /// These string lookups use the application context, so they work even when the fragment
        /// has no context of its own.
        /// </summary>
        public new string GetString([StringRes] int resId) => Application.Context.GetString(resId);

        public new string GetString([StringRes] int resId, params Java.Lang.Object[] formatArgs) =>
            Application.Context.GetString(resId, formatArgs);

        public new string GetText([StringRes] int resId) => Application.Context.GetText(resId);

        /// <summary>
        /// Keyed by the result type's full name. Registering the same type again replaces the
        /// earlier handler.
        /// </summary>
        private readonly Dictionary<string, Action<Intent>> _onViewResultByResultType = new();

        private readonly Dictionary<int, Action<IMenuItem>> _menuActionsByItemId = new();

        private readonly SerialDisposable _profilerSessionCompletionListener = new();

        /// <summary>
        /// Starts true. While a subclass holds it false, the listener subscribed in OnResume does
        /// not close ProfilerSession.
        /// </summary>
        protected ReactiveProperty<bool> CanCompleteProfilerSession { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// Every lifecycle flag starts true; the lifecycle callbacks copy each into its args and
        /// then clear it.
        /// </summary>
        private bool _isFirstOnAttachInInstance = true;

        private bool _isFirstOnCreate = true;
        private bool _isFirstOnCreateInInstance = true;

        private bool _isFirstOnViewCreated = true;
        private bool _isFirstOnViewCreatedInInstance = true;

        private bool _isFirstOnActivityCreated = true;
        private bool _isFirstOnActivityCreatedInInstance = true;

        private bool _isFirstOnStart = true;
        private bool _isFirstOnStartInInstance = true;

        private bool _isFirstOnResume = true;
        private bool _isFirstOnResumeInInstance = true;

        private bool _isFirstOnPause = true;
        private bool _isFirstOnPauseInInstance = true;

        private bool _isFirstOnStopInInstance = true;

        private bool _isFirstOnDestroyViewInInstance = true;

        private bool _isFirstOnDestroyInInstance = true;

        private bool _isFirstOnDetachInInstance = true;

        protected GarvivikFragmentBase()
        {
            // Because ViewCleanable is added here, disposing LifetimeCleanable also covers it.
            ViewCleanable.AddTo(LifetimeCleanable);

            ViewLifecycleOwner = new LifecycleOwner(ViewCleanable);

            // The session is named after the concrete subclass type.
            ProfilerSession = Profiler.Instance.CreateSession(GetType().Name);

            _profilerSessionCompletionListener.AddTo(LifetimeCleanable);

            // IsRunning is false until the first resume, then true from each resume until the next
            // pause.
            IsRunning = Observable
                .Merge(
                    OnResumeAsObservable.Select(_ => true),
                    OnPauseAsObservable.Select(_ => false)
                )
                .StartWith(false)
                .ToReadOnlyReactiveProperty()
                .AddTo(LifetimeCleanable);
        }

        /// <summary>
        /// The stored handler parses the intent into TResult and runs the action through
        /// AntiMultiOperation with ConflictAction.NoExecution. Unlike menu actions, it does not
        /// check IsRunning.
        /// </summary>
        protected virtual void RegisterOnViewResult<TResult>(Action<TResult> action)
            where TResult : ViewResult
        {
            _onViewResultByResultType[typeof(TResult).FullName] = intent =>
            {
                PlatformGarvivikApplication.Current.AntiMultiOperation.Invoke(() =>
                    {
                        action(ViewResult.FromIntent<TResult>(intent));
                    },
                    AntiMultiOperation.ConflictAction.NoExecution);
            };
        }

        /// <summary>
        /// Async variant of the handler: the task from InvokeAsync is not awaited.
        /// </summary>
        protected virtual void RegisterOnViewResult<TResult>(Func<TResult, Task> action)
            where TResult : ViewResult
        {
            _onViewResultByResultType[typeof(TResult).FullName] = intent =>
            {
                PlatformGarvivikApplication.Current.AntiMultiOperation.InvokeAsync(() =>
                        action(ViewResult.FromIntent<TResult>(intent)),
                    AntiMultiOperation.ConflictAction.NoExecution).Forget();
            };
        }

        /// <summary>
        /// The action runs through InvokeViewAction, so it is dropped while the fragment is not
        /// running. It is also skipped, with a log entry, while the host activity is finishing.
        /// Registering the same item id again replaces the earlier action.
        /// </summary>
        protected void RegisterMenuAction([IdRes] int itemId, Action<IMenuItem> action)
        {
            _menuActionsByItemId[itemId] = x =>
            {
                InvokeViewAction(() =>
                {
                    if (Activity?.IsFinishing ?? false)
                    {
                        Logger.Info("画面終了中に呼びだされたためメニューの操作を無視しました。");
                        return;
                    }

                    action(x);
                });
            };
        }

        /// <summary>
        /// This lambda returns a Task, so it binds to the Func&lt;Task&gt; overload of
        /// InvokeViewAction and runs fire-and-forget.
        /// </summary>
        protected void RegisterMenuAction([IdRes] int itemId, Func<IMenuItem, Task> action)
        {
            _menuActionsByItemId[itemId] = x =>
            {
                InvokeViewAction(() =>
                {
                    if (Activity?.IsFinishing ?? false)
                    {
                        Logger.Info("画面終了中に呼びだされたためメニューのの操作を無視しました。");
                        return Task.CompletedTask;
                    }

                    return action(x);
                });
            };
        }

        /// <summary>
        /// Does nothing when detached. The request code is always 0, because OnActivityResult
        /// matches results by result type rather than by code.
        /// </summary>
        public void StartActivityForResult<TActivity>(ActivityArgs<TActivity> args)
            where TActivity : Activity
        {
            if (!this.IsAttached()) return;

            var intent = args.ToIntent(RequireContext());

            StartActivityForResult(intent, requestCode: 0);
        }

        protected void InvokeViewAction(Func<Task> action)
        {
            InvokeViewActionAsync(action).Forget();
        }

        public Task InvokeViewActionAsync(Func<Task> action)
        {
            // When the fragment is not running, returns a completed task without calling the
            // action.
            if (!IsRunning.Value) return Task.CompletedTask;

            return PlatformGarvivikApplication.Current.AntiMultiOperation.InvokeAsync(action,
                AntiMultiOperation.ConflictAction.NoExecution);
        }

        public void InvokeViewAction(Action action)
        {
            if (!IsRunning.Value) return;

            PlatformGarvivikApplication.Current.AntiMultiOperation.Invoke(action,
                AntiMultiOperation.ConflictAction.NoExecution);
        }

        /// <summary>
        /// Runs the handler registered for the result type, if there is one. Base always runs
        /// afterwards, whether or not a handler matched.
        /// </summary>
        public sealed override void OnActivityResult(int requestCode, int resultCode, Intent? data)
        {
            var resultType = ViewResult.GetResultType(data);

            if (resultType is not null &&
                _onViewResultByResultType.TryGetValue(resultType, out var onResult))
            {
                onResult(data!); // ResultTypeが保持されているのでdataはnotnull
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Same lookup as OnActivityResult, but there is no base call, so a result with no matching
        /// handler is simply dropped.
        /// </summary>
        void IDialogResultReceiver.OnDialogResult(int requestCode, Intent? data)
        {
            var resultType = ViewResult.GetResultType(data);

            if (resultType is not null &&
                _onViewResultByResultType.TryGetValue(resultType, out var onResult))
            {
                onResult(data!); // ResultTypeが保持されているのでdataはnotnull
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            var context = Context;
            if (context is null) return;

            // Styling applies only when a context exists and the helper finds a Garvivik activity
            // with an appearance.
            ThemeHelper.GetGarvivikActivity(context)?.Appearance?.ApplyToMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returns true for any registered id, even if InvokeViewAction then drops the action
            // because the fragment is not running.
            if (_menuActionsByItemId.TryGetValue(item.ItemId, out var action))
            {
                action(item);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Blocks the calling thread until ReinitializeAsync finishes. An override must call base
        /// to keep this step. If it reports false, the application is shut down.
        /// </summary>
        protected virtual void OnCreateCore(FragmentOnCreateArgs args)
        {
            if (RequireApplicationStarted)
            {
                var started = PlatformGarvivikApplication.Current.ReinitializeAsync(WaitForCalendarInitialize)
                    .GetAwaiter()
                    .GetResult();
                if (!started)
                {
                    Logger.Error("Activity の生成時に ReinitializeAsync に失敗したためアプリを強制終了します。");
                    GarvivikApplication.Current.Shutdown();
                }
            }
        }

        protected virtual void OnViewCreatedCore(FragmentOnViewCreatedArgs args)
        {
        }

        protected virtual void OnResumeCore(FragmentOnResumeArgs args)
        {
        }

        protected virtual void OnPauseCore(FragmentOnPauseArgs args)
        {
        }

        protected virtual void OnDestroyViewCore(FragmentOnDestroyViewArgs args)
        {
        }

        /// <summary>
        /// Runs from OnDestroy after _onDestroy has emitted.
        /// </summary>
        private void OnDestroyCore([UsedImplicitly] FragmentOnDestroyArgs args)
        {
            LifetimeCleanable.Dispose();
        }

        /// <summary>
        /// Public route to the same LifetimeCleanable disposal that OnDestroyCore performs.
        /// </summary>
        public void Cleanup()
        {
            LifetimeCleanable.Dispose();
        }

        /// <summary>
        /// Resolves to the first true value IsRunning emits, or to false if the sequence ends
        /// first.
        /// </summary>
        protected Task<bool> WaitForRunning() => IsRunning.FirstOrDefaultAsync(x => x).ToTask();

        Context? IViewCaller.Context => Context;

        Task IViewCaller.ShowDialogAsync(IGarvivikDialog dialog) => dialog.ShowAsync(this);

        void IViewCaller.StartActivity(Intent intent)
        {
            StartActivity(intent);
        }

        void IViewCaller.StartActivityForResult(Intent intent)
        {
            // Uses request code 0, like the public StartActivityForResult; results are matched by
            // type.
            StartActivityForResult(intent, requestCode: 0);
        }

        void IViewResultHandler.RegisterOnViewResult<TResult>(Action<TResult> action)
        {
            RegisterOnViewResult(action);
        }

        void IViewResultHandler.RegisterOnViewResult<TResult>(Func<TResult, Task> action)
        {
            RegisterOnViewResult(action);
        }
    }
}
