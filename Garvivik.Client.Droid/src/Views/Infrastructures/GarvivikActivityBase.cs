/*
 * Base activity for the app's screens: routes activity and dialog results to handlers keyed by
 * result type, menu items to registered actions, and permission results to a dictionary of denied
 * permissions. User-triggered work passes through IsRunning and the application's
 * AntiMultiOperation guard. It keeps the status bar in step with the theme and any action mode,
 * with fade animations, and shows in-app notifications as snackbars. The constructor registers
 * default handlers for server directive, update and announcement dialogs, and LifetimeCleanable
 * owns every subscription until OnDestroyCore disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.View;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop.Platform;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Notifications;
using Garvivik.Client.Reactive;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using Nito.AsyncEx;
using ActionMode = AndroidX.AppCompat.View.ActionMode;
using OldResult = Android.App.Result;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public abstract partial class GarvivikActivityBase : AppCompatActivity, IDialogResultReceiver, INotificationReceiver, IViewActionInvoker, IViewResultHandler, IViewCaller
    {
        /// <summary>
        /// Everything added here, including IsRunning, the serial disposables and theme listeners,
        /// is disposed in OnDestroyCore.
        /// </summary>
        protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();

        /// <summary>
        /// Set by StartSupportActionMode and cleared when the action mode finishes; while set, its
        /// status bar settings take precedence over the activity's own.
        /// </summary>
        private GarvivikActionModeCallbackBase _currentActionModeCallback;
        /// <summary>
        /// Holds a cancel hook for the latest status bar fade; assigning a new one disposes the
        /// previous hook, which cancels a fade still running.
        /// </summary>
        private readonly SerialDisposable _actionModeAnimation = new();
        private readonly SerialDisposable _profilerSessionCompletionListener = new();
        /// <summary>
        /// Keyed by the result type's full name with one handler per type; a later registration
        /// replaces the earlier one, so a subclass can override any default registered in this
        /// constructor.
        /// </summary>
        private readonly Dictionary<string, Action<Intent>> _onViewResultByResultType = new();
        /// <summary>
        /// One action per menu item id; re-registering an id replaces its action.
        /// </summary>
        private readonly Dictionary<int, Action<IMenuItem>> _menuActionsByItemId = new();
        private readonly Subject<WindowInsetsCompat> _onApplyWindowInsets = new();

        protected IObservable<WindowInsetsCompat> OnApplyWindowInsets => _onApplyWindowInsets;
        /// <summary>
        /// When true, OnCreateCore blocks until the application finishes reinitializing and shuts
        /// the app down if that fails.
        /// </summary>
        protected abstract bool RequireApplicationStarted { get; }

        protected virtual bool WaitForCalendarInitialize { get; } = true;
        protected Garvivik.Client.Droid.Views.Components.ILifecycleOwner ViewLifecycleOwner { get; }

        /// <summary>
        /// Snackbars attach to the platform content view unless a subclass names another id.
        /// </summary>
        [IdRes] protected virtual int SnackbarParentViewId => Android.Resource.Id.Content;
        protected IProfilerSession ProfilerSession { get; set; }
        /// <summary>
        /// After each resume the profiler session is disposed as soon as this is true; a subclass
        /// can set it false to keep the session open until it sets it true again.
        /// </summary>
        protected ReactiveProperty<bool> CanCompleteProfilerSession { get; } = new(true);

        public abstract ActivityArgs TypelessArguments { get; }
        public virtual IThemeProvider GarvivikTheme => PlatformGarvivikApplication.Current.ThemeProvider.Current;
        public virtual IStatusBarSettings StatusBarSettings => KnownStatusBarSettings.Default;
        public ThemeActionBarAppearance Appearance { get; private set; }
        /// <summary>
        /// True only between a successful transition from OnNewIntent and the dispatched reset.
        /// </summary>
        public bool HasPendingOutsider { get; private set; }

        /// <summary>
        /// True from OnResume to OnPause; the view action helpers do nothing while it is false.
        /// </summary>
        private readonly ReactiveProperty<bool> _isRunning = new(false);
        public IReadOnlyReactiveProperty<bool> IsRunning => _isRunning;

        /// <summary>
        /// Marked obsolete as an error so any use fails at compile time and callers use the support
        /// variant.
        /// </summary>
        [Obsolete("SupportParentActivityIntent を使用してください。", true)]
        public sealed override Intent ParentActivityIntent => base.ParentActivityIntent;

        protected GarvivikActivityBase()
        {
            // One profiler session per instance, named after the concrete type.
            ProfilerSession = Profiler.Instance.CreateSession(GetType().Name);
            LifetimeCleanable.AddDisposable(_isRunning);
            _actionModeAnimation.AddTo(LifetimeCleanable);
            _profilerSessionCompletionListener.AddTo(LifetimeCleanable);
            ViewLifecycleOwner = new LifecycleOwner(LifetimeCleanable);

            RegisterOnViewResult<PlatformGarvivikApplication.ServerDirectiveChangeEmailAddressDialog.Result>(result =>
            {
                if (result.IsCanceled) return;
                var args = OutsiderTransitionArgs.Create(new AccountModifyMailAddressActivity.Args());
                args.TransitIfPossible(this);
            });

            RegisterOnViewResult<PlatformGarvivikApplication.ServerDirectiveChangePasswordDialog.Result>(result =>
            {
                if (result.IsCanceled) return;
                var args = OutsiderTransitionArgs.Create(new AccountModifyPasswordActivity.Args());
                args.TransitIfPossible(this);
            });

            // The server logs the user out once its notice is closed: the app starts again from
            // its launcher, as after the user's own logout.
            RegisterOnViewResult<PlatformGarvivikApplication.ServerDirectiveForceLogoutDialog.Result>(_ =>
            {
                PlatformGarvivikApplication.Current.CleanForLogout();
                PlatformGarvivikApplication.Current.ShutdownAndRestart();
            });

            // A cancelled suggestion does nothing; otherwise the store opens if some installed
            // activity can handle the intent, and if none can, a critical notification is shown
            // instead.
            RegisterOnViewResult<PlatformGarvivikApplication.VersionControlSuggestUpdateDialog.Result>(result =>
            {
                if (result.IsCanceled) return;

                var intent = StoreAccess.GetOpenStoreIntentAsync(Application.Context.PackageName, result.Parameter);
                var targetActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchAll);
                if (targetActivities.Any())
                {
                    StartActivity(intent);
                }
                else
                {
                    GarvivikApplication.Current.GarvivikNotification.PushCritical(GetString(Resource.String.debug_application_can_not_find_appropriate_store));
                }
            });

            // Unlike the suggestion, this runs whether or not the dialog reports IsCanceled.
            RegisterOnViewResult<PlatformGarvivikApplication.VersionControlForceUpdateDialog.Result>(result =>
            {
                var intent = StoreAccess.GetOpenStoreIntentAsync(Application.Context.PackageName, result.Parameter);
                var targetActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchAll);
                if (targetActivities.Any())
                {
                    StartActivity(intent);
                }
                else
                {
                    GarvivikApplication.Current.GarvivikNotification.PushCritical(GetString(Resource.String.debug_application_can_not_find_appropriate_store));
                }
            });

            RegisterOnViewResult<PlatformGarvivikApplication.OkOnlyAnnouncementDialog.Result>(result =>
            {
                if (result.IsCanceled == false)
                {
                    var href = result.Parameter.PositiveButtonHref;
                    if (href != null)
                    {
                        // The link is started from the application context, so NewTask is
                        // required.
                        Application.Context.StartActivity(
                            new Intent(Intent.ActionView, Android.Net.Uri.Parse(href))
                                .SetFlags(ActivityFlags.NewTask));
                    }
                }
            });

            // The positive answer opens the positive link and a cancel opens the negative one;
            // either is skipped when its link is null.
            RegisterOnViewResult<PlatformGarvivikApplication.OkCancelAnnouncementDialog.Result>(result =>
            {
                if (result.IsCanceled == false)
                {
                    var href = result.Parameter.PositiveButtonHref;
                    if (href != null)
                    {
                        Application.Context.StartActivity(
                            new Intent(Intent.ActionView, Android.Net.Uri.Parse(href))
                                .SetFlags(ActivityFlags.NewTask));
                    }
                }
                else
                {
                    var href = result.Parameter.NegativeButtonHref;
                    if (href != null)
                    {
                        Application.Context.StartActivity(
                            new Intent(Intent.ActionView, Android.Net.Uri.Parse(href))
                                .SetFlags(ActivityFlags.NewTask));
                    }
                }
            });
        }

        [Obsolete("OnSupportNavigateUp を使用してください。", true)]
        public override bool OnNavigateUp() => base.OnNavigateUp();

        /// <summary>
        /// When the base cannot navigate up, the screen just finishes; either way the call reports
        /// it as handled.
        /// </summary>
        public override bool OnSupportNavigateUp()
        {
            var result = base.OnSupportNavigateUp();
            if (result == false) Finish();
            return true;
        }

        protected void StartActivityForResult<TActivity>(ActivityArgs<TActivity> args)
            where TActivity : Activity
        {
            var intent = args.ToIntent(this);
            // The request code is always 0; results are told apart by the result type stored in
            // the intent, not by the code.
            StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// ToIntent stores the result type, which lets the caller's OnActivityResult or
        /// OnDialogResult find the matching handler.
        /// </summary>
        public void FinishWithResult(ViewResult result)
        {
            var intent = result.ToIntent();
            SetResult(result.Result, intent);
            Finish();
        }

        protected virtual void RegisterOnViewResult<TResult>(Action<TResult> action)
            where TResult : ViewResult
        {
            // The handler decodes the intent only when called, and runs inside AntiMultiOperation
            // with the NoExecution conflict action.
            _onViewResultByResultType[typeof(TResult).FullName] = intent =>
            {
                PlatformGarvivikApplication.Current.AntiMultiOperation.Invoke(() =>
                {
                    var data = ViewResult.FromIntent<TResult>(intent);
                    action(data);
                }, Garvivik.Client.Droid.Infrastructures.AntiMultiOperation.ConflictAction.NoExecution);
            };
        }

        protected virtual void RegisterOnViewResult<TResult>(Func<TResult, Task> action)
            where TResult : ViewResult
        {
            // The async variant starts the guarded task and does not wait for it.
            _onViewResultByResultType[typeof(TResult).FullName] = intent =>
            {
                PlatformGarvivikApplication.Current.AntiMultiOperation.InvokeAsync(() =>
                {
                    var data = ViewResult.FromIntent<TResult>(intent);
                    return action(data);
                }, Garvivik.Client.Droid.Infrastructures.AntiMultiOperation.ConflictAction.NoExecution).Forget();
            };
        }

        protected void RegisterMenuAction([IdRes] int itemId, Action<IMenuItem> action)
        {
            // Menu actions go through InvokeViewAction, so they do nothing while the screen is not
            // resumed, and are also skipped when it is finishing.
            _menuActionsByItemId[itemId] = item =>
            {
                InvokeViewAction(() =>
                {
                    if (IsFinishing) Logger.Info("画面終了中に呼びだされたためメニューの操作を無視しました。");
                    else action(item);
                });
            };
        }

        protected void RegisterMenuAction([IdRes] int itemId, Func<IMenuItem, Task> action)
        {
            _menuActionsByItemId[itemId] = item =>
            {
                InvokeViewAction(() =>
                {
                    if (IsFinishing)
                    {
                        Logger.Info("画面終了中に呼びだされたためメニューの操作を無視しました。");
                        return Task.CompletedTask;
                    }

                    return action(item);
                });
            };
        }

        protected void RemoveMenuAction([IdRes] int itemId)
        {
            _menuActionsByItemId.Remove(itemId);
        }

        /// <summary>
        /// Sealed so all results pass through the result-type table; request and result codes are
        /// ignored, and data with no result type or with an unregistered type is dropped.
        /// </summary>
        protected sealed override void OnActivityResult(int requestCode, OldResult resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            var resultType = ViewResult.GetResultType(data);
            if (resultType != null && _onViewResultByResultType.TryGetValue(resultType, out var handler))
            {
                handler(data);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            // Appearance can be null, e.g. when OnCreateCore returned early after a failed
            // reinitialize.
            if (menu != null) Appearance?.ApplyToMenu(menu);
            return true;
        }

        /// <summary>
        /// Registered actions take precedence over base handling; subclasses add items through
        /// RegisterMenuAction because this method is sealed.
        /// </summary>
        public sealed override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (_menuActionsByItemId.TryGetValue(item.ItemId, out var action))
            {
                action(item);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected bool ShouldShowRequestPermissionRationale(params AndroidPermission[] permissions)
            => permissions.Any(x => ShouldShowRequestPermissionRationale(x.Id));

        /// <summary>
        /// Only permissions not yet granted are requested; if none remain, including for an empty
        /// argument list, the hook runs at once with request code 0 and an empty map, so callers
        /// handle both cases in one place.
        /// </summary>
        protected void RequestPermissions(params AndroidPermission[] permissions)
        {
            var needToRequestAndAlreadyGranted = permissions
                .Select(x => x.Id)
                .Where(x => ContextCompat.CheckSelfPermission(this, x) != Permission.Granted)
                .ToArray();
            if (needToRequestAndAlreadyGranted.IsEmpty())
            {
                OnRequestPermissionsResult(0, new Dictionary<AndroidPermission, AndroidPermissionState>());
            }
            else
            {
                RequestPermissions(needToRequestAndAlreadyGranted, 0);
            }
        }

        /// <summary>
        /// Receives only the permissions that were not granted; an empty map means everything was
        /// granted.
        /// </summary>
        protected virtual void OnRequestPermissionsResult(
            int requestCode,
            IReadOnlyDictionary<AndroidPermission, AndroidPermissionState> deniedPermissions)
        {
        }

        protected void InvokeViewAction(Func<Task> action)
        {
            InvokeViewActionAsync(action).Forget();
        }

        /// <summary>
        /// Throws when the view is missing; FindViewByIdOrNull is the variant for optional views.
        /// </summary>
        protected T FindViewById<T>([IdRes] int id) where T : Android.Views.View
        {
            var result = base.FindViewById<T>(id);
            if (result == null) throw new InvalidOperationException($"ID {id} の {typeof(T).Name} が見つかりませんでした。");
            return result;
        }

        protected T FindViewByIdOrNull<T>([IdRes] int id) where T : Android.Views.View
        {
            return base.FindViewById<T>(id);
        }

        public Task InvokeViewActionAsync(Func<Task> action)
        {
            // While not resumed, the action is skipped and a completed task is returned.
            if (IsRunning.Value == false) return Task.CompletedTask;
            return PlatformGarvivikApplication.Current.AntiMultiOperation.InvokeAsync(
                action, Garvivik.Client.Droid.Infrastructures.AntiMultiOperation.ConflictAction.NoExecution);
        }

        public void InvokeViewAction(Action action)
        {
            if (IsRunning.Value == false) return;
            PlatformGarvivikApplication.Current.AntiMultiOperation.Invoke(
                action, Garvivik.Client.Droid.Infrastructures.AntiMultiOperation.ConflictAction.NoExecution);
        }

        public sealed override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Pairs each name with its grant result and keeps only the non-granted ones, marking
            // each Denied when a rationale should be shown and DeniedWithMute otherwise. For
            // example names [A, B] with results [Granted, Denied] give one entry, B.
            OnRequestPermissionsResult(
                requestCode,
                permissions
                    .Zip(grantResults, (x, y) => (new AndroidPermission(x), y))
                    .Where(x => x.y != Permission.Granted)
                    .ToDistinctedDictionary(x => x.Item1, x => ShouldShowRequestPermissionRationale(x.Item1.Id)
                        ? AndroidPermissionState.Denied
                        : AndroidPermissionState.DeniedWithMute));
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected virtual void OnCreateCore(ActivityOnCreateArgs args)
        {
            using var session1 = ProfilerSession?.CreateChildSession("GarvivikActivityBase.OnCreateCore", PlatformProfilerCategory.CustomViewLifecycle);

            if (RequireApplicationStarted)
            {
                using var session2 = session1?.Profile("ReinitializeAsync", ProfilerCategory.Logics);
                // GetAwaiter().GetResult() blocks the calling thread until reinitialization
                // completes; a false result shuts the app down and returns before Appearance is
                // set.
                var requireTerminate = PlatformGarvivikApplication.Current.ReinitializeAsync(WaitForCalendarInitialize).GetAwaiter().GetResult() == false;
                if (requireTerminate)
                {
                    Logger.Error("Activity の生成時に ReinitializeAsync に失敗したためアプリを強制終了します。");
                    GarvivikApplication.Current.Shutdown();
                    return;
                }
            }

            using (session1?.Profile("Appearance", ProfilerCategory.Logics))
            {
                Appearance = new ThemeActionBarAppearance(this);
            }

            View windowDecorView;
            using (session1?.Profile("GetWindowDecorView", ProfilerCategory.Logics))
            {
                windowDecorView = Window.DecorView;
            }

            using (session1?.Profile("Theme", ProfilerCategory.Logics))
            {
                // The theme listener is registered on a worker thread and added to
                // LifetimeCleanable, so it is removed on destroy; the call just below applies the
                // current settings right away.
                Task.Run(() => GarvivikApplication.Current.Theme.RegisterListener(_ =>
                {
                    ApplyStatusBarSettingsAsync(windowDecorView).Forget();
                }, false, false).AddTo(LifetimeCleanable)).Forget();

                ApplyStatusBarSettingsAsync(windowDecorView).Forget();
            }
        }

        protected virtual void OnCreated(ActivityOnCreateArgs args) { }
        protected virtual void OnStartedCore([UsedImplicitly] ActivityOnStartArgs args) { }
        protected virtual void OnResumeCore([UsedImplicitly] ActivityOnResumeArgs args) { }

        /// <summary>
        /// Runs last in OnDestroy, after observers, and releases everything the lifetime owns.
        /// </summary>
        private void OnDestroyCore([UsedImplicitly] ActivityOnDestroyArgs args)
        {
            Appearance?.Dispose();
            Appearance = null;
            LifetimeCleanable.Dispose();
        }

        protected async Task ApplyStatusBarSettingsAsync(View windowDecorView)
        {
            using var session = ProfilerSession?.CreateChildSession("ApplyStatusBarSettings", ProfilerCategory.Logics);

            // An active action mode callback's settings override the activity's; disabled settings
            // leave the decor view flags untouched.
            var settings = _currentActionModeCallback?.StatusBarSettings ?? StatusBarSettings;
            if (settings.IsEnabled)
            {
                var currentAppearance = session.Profile(
                    "GetAppliedStyle", () => (StatusBarVisibility)settings.GetAppliedStyle(this, (SystemUiFlags)windowDecorView.SystemUiVisibility));
                using (session?.Profile("OnMainThread", ProfilerCategory.Logics))
                {
                    // Flags are computed on whatever thread called, but applied only after
                    // switching to the main thread, as view properties require.
                    await UIDispatcher.OnMainThread();
                }
                using (session?.Profile("SetStatusBarVisibility", ProfilerCategory.Logics))
                {
                    windowDecorView.SystemUiVisibility = currentAppearance;
                    Appearance?.SystemUiVisibilityUpdated();
                }
            }
        }

        public override ActionMode StartSupportActionMode(ActionMode.ICallback callback)
        {
            _currentActionModeCallback = callback as GarvivikActionModeCallbackBase;
            return base.StartSupportActionMode(callback);
        }

        /// <summary>
        /// Fades the status bar to white over 380 ms: the animated value sets the alpha, so halfway
        /// (0.5) gives alpha 127; when it ends the status bar settings are applied again.
        /// </summary>
        public override void OnSupportActionModeStarted(ActionMode mode)
        {
            var animator = ValueAnimator.OfFloat(1);
            animator.Update += (_, args) =>
            {
                var white = (int)((float)args.Animation.AnimatedValue * 255);
                Window.SetStatusBarColor(Android.Graphics.Color.Argb(white, 255, 255, 255));
            };
            animator.AnimationEnd += (_, _) =>
            {
                ApplyStatusBarSettingsAsync(Window.DecorView).Forget();
            };
            animator.SetDuration(380).Start();
            _actionModeAnimation.Disposable = Disposable.Create(() =>
            {
                if (animator.IsRunning == false) return;
                animator.Cancel();
            });

            // The callback is attached before base handling, while in OnSupportActionModeFinished
            // it is detached after.
            _currentActionModeCallback?.OnAttach(this);
            base.OnSupportActionModeStarted(mode);
        }

        /// <summary>
        /// The reverse fade takes 300 ms: the alpha falls from 255 as the value rises, so at 0.5 it
        /// is 127. The callback is cleared synchronously, so the settings reapplied when the fade
        /// ends are the activity's own.
        /// </summary>
        public override void OnSupportActionModeFinished(ActionMode mode)
        {
            var animator = ValueAnimator.OfFloat(1);
            animator.Update += (_, args) =>
            {
                var white = (int)(255 - ((float)args.Animation.AnimatedValue * 255));
                Window.SetStatusBarColor(Android.Graphics.Color.Argb(white, 255, 255, 255));
            };
            animator.AnimationEnd += (_, _) =>
            {
                ApplyStatusBarSettingsAsync(Window.DecorView).Forget();
            };
            animator.SetDuration(300).Start();
            _actionModeAnimation.Disposable = Disposable.Create(() =>
            {
                if (animator.IsRunning == false) return;
                animator.Cancel();
            });

            base.OnSupportActionModeFinished(mode);
            _currentActionModeCallback?.OnDetach();
            _currentActionModeCallback = null;
        }

        /// <summary>
        /// Asks each argument in the chain from TypelessArguments through CallerArgs, stopping at
        /// the first null. The fold keeps the first answer that is not DependsOnTransitionStack,
        /// e.g. [Depends, Ignore, CanTransit] gives Ignore; if all answers depend on the stack, the
        /// result is DependsOnTransitionStack, and an empty chain gives CanTransit.
        /// </summary>
        public OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
        {
            return TypelessArguments
                .Unfold(x => x?.CallerArgs)
                .TakeWhile(x => x != null)
                .Select(x => x!.CanTransitToOutsider(args))
                .DefaultIfEmpty(OutsiderTransitionPermission.CanTransit)
                .Aggregate((x, y) => x == OutsiderTransitionPermission.DependsOnTransitionStack ? y : x);
        }

        /// <summary>
        /// Dialog results use the same handler table as activity results.
        /// </summary>
        void IDialogResultReceiver.OnDialogResult(int requestCode, Intent data)
        {
            var resultType = ViewResult.GetResultType(data);
            if (resultType != null && _onViewResultByResultType.TryGetValue(resultType, out var handler))
            {
                handler(data);
            }
        }

        bool INotificationReceiver.ShowInAppNotification(InAppNotificationPayload payload)
        {
            var rootView = FindViewById(SnackbarParentViewId);
            // Returning false tells the notification sender that nothing was shown, because the
            // anchor view is missing.
            if (rootView == null) return false;

            var snackbar = CreateSnackbarForNotification(rootView, payload);
            snackbar.Show();
            return true;
        }

        Context IViewCaller.Context => this;
        Task IViewCaller.ShowDialogAsync(IGarvivikDialog dialog) => dialog.ShowAsync(this);
        void IViewCaller.StartActivity(Intent intent) => StartActivity(intent);
        void IViewCaller.StartActivityForResult(Intent intent) => StartActivityForResult(intent, 0);

        void IViewResultHandler.RegisterOnViewResult<TResult>(Action<TResult> action) => RegisterOnViewResult(action);
        void IViewResultHandler.RegisterOnViewResult<TResult>(Func<TResult, Task> action) => RegisterOnViewResult(action);

        /// <summary>
        /// The snackbar is made indefinite and then given the payload's duration in milliseconds,
        /// e.g. 3 s becomes 3000. Its background follows the level, and an unknown level throws.
        /// The message is capped at four lines, and an action button is added only when the payload
        /// has a callback.
        /// </summary>
        protected virtual Google.Android.Material.Snackbar.Snackbar CreateSnackbarForNotification(
            View parentView, InAppNotificationPayload payload)
        {
            Color PickBackColor(NotificationLevel level)
            {
                return level switch
                {
                    NotificationLevel.Debug => KnownColors.Black,
                    NotificationLevel.Info => KnownColors.InfoLevel,
                    NotificationLevel.Suggestion => KnownColors.InfoLevel,
                    NotificationLevel.Warning => KnownColors.CriticalLevel,
                    NotificationLevel.Critical => KnownColors.CriticalLevel,
                    _ => throw new ArgumentOutOfRangeException(nameof(level), level, null),
                };
            }

            var snackbar = Google.Android.Material.Snackbar.Snackbar.Make(
                parentView, payload.Message, Google.Android.Material.Snackbar.Snackbar.LengthIndefinite);
            snackbar.SetAnimationMode(Google.Android.Material.Snackbar.Snackbar.AnimationModeFade);
            snackbar.SetDuration((int)payload.Duration.TotalMilliseconds);
            snackbar.View.BackgroundTintList = PickBackColor(payload.Level).ToColorStateList();
            snackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text)?.SetMaxLines(4);
            if (payload.Callback != null)
            {
                var platform = payload as PlatformInAppNotificationPayload;
                snackbar.SetAction(
                    platform?.ActionName ?? "実行",
                    _ => payload.Callback());
                snackbar.SetActionTextColor(ContextCompat.GetColor(parentView.Context, Resource.Color.lb_light));
                // The completion handler is attached only when there is a callback, so payloads
                // without one never get it.
                if (platform?.CompletionHandler != null) snackbar.AddCallback(new SnackbarCallback(platform.CompletionHandler));
            }

            return snackbar;
        }

        /// <summary>
        /// Runs the handler on every dismissal except one caused by tapping the action button,
        /// where the callback itself has already run.
        /// </summary>
        private class SnackbarCallback : Google.Android.Material.Snackbar.Snackbar.Callback
        {
            private readonly Action _onDismiss;

            public SnackbarCallback(Action onDismiss) => _onDismiss = onDismiss;

            public override void OnDismissed(Google.Android.Material.Snackbar.Snackbar transientBottomBar, int e)
            {
                if (e == DismissEventAction) return;

                _onDismiss();
            }
        }

        /// <summary>
        /// Every enabled preset includes LayoutStable and LayoutFullscreen, so content is laid out
        /// behind the status bar; they differ only in whether LightStatusBar, for dark icons, is
        /// added.
        /// </summary>
        public static class KnownStatusBarSettings
        {
            private const SystemUiFlags _defaultFlags = SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen;
            public static readonly IStatusBarSettings Default = new ThemeBasedSettings();
            public static readonly IStatusBarSettings Light = new LightSettings();
            public static readonly IStatusBarSettings ByMainColor = new ThemeMainColorBasedSettings();
            public static readonly IStatusBarSettings Disabled = new DisabledSettings();

            private class ThemeBasedSettings : IStatusBarSettings
            {
                public bool IsEnabled => true;
                public SystemUiFlags GetAppliedStyle(GarvivikActivityBase activity, SystemUiFlags currentFlags)
                    => _defaultFlags | activity.GarvivikTheme.GetAppliedStyle(activity, currentFlags);
            }

            private class ThemeMainColorBasedSettings : IStatusBarSettings
            {
                public bool IsEnabled => true;
                public SystemUiFlags GetAppliedStyle(GarvivikActivityBase activity, SystemUiFlags currentFlags)
                {
                    // Dark icons are used only when the theme's main color counts as high;
                    // otherwise just the layout flags.
                    if (activity.GarvivikTheme.Current.Value.MainColor.IsHigh() == false) return _defaultFlags;
                    return SystemUiFlags.LightStatusBar | _defaultFlags;
                }
            }

            private class LightSettings : IStatusBarSettings
            {
                public bool IsEnabled => true;
                public SystemUiFlags GetAppliedStyle(GarvivikActivityBase activity, SystemUiFlags currentFlags) => SystemUiFlags.LightStatusBar | _defaultFlags;
            }

            private class DisabledSettings : IStatusBarSettings
            {
                public bool IsEnabled => false;
                public SystemUiFlags GetAppliedStyle(GarvivikActivityBase activity, SystemUiFlags currentFlags) => 0;
            }
        }

        /// <summary>
        /// When IsEnabled is false, ApplyStatusBarSettingsAsync never calls GetAppliedStyle and
        /// leaves the current flags as they are.
        /// </summary>
        public interface IStatusBarSettings
        {
            bool IsEnabled { get; }
            SystemUiFlags GetAppliedStyle(GarvivikActivityBase activity, SystemUiFlags currentFlags);
        }
    }
}
