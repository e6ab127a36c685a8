/*
 * Provides a generic Material bottom sheet dialog fragment base: subclasses supply a layout, and
 * they receive typed arguments that are read as TArgs from the fragment's Arguments bundle, once
 * when the Dialog is created and again when the view is created. Callers show it through the
 * ShowAsync, ShowNowAsync or ShowOnRunningAsync overloads. These use the concrete type's full name
 * as the fragment tag, so an already showing dialog of the same type suppresses a new one, and
 * they return a task that completes when the Dialog raises ShowEvent. Results go back through
 * SetResult to the first IDialogResultReceiver it finds. Two cleanup scopes exist: ViewCleanable,
 * cleared per view, nested inside LifetimeCleanable, which is disposed in OnDestroy.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using Google.Android.Material.BottomSheet;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using AndroidFragment = AndroidX.Fragment.App.Fragment;
using AndroidFragmentManager = AndroidX.Fragment.App.FragmentManager;
using AndroidFragmentActivity = AndroidX.Fragment.App.FragmentActivity;
using AndroidFragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Garvivik.Client.Droid.Views
{
    public abstract class GarvivikBottomSheetDialogBase<TArgs, TResult> : BottomSheetDialogFragment, IGarvivikDialog, IAvoidNotAttachedFragment
        where TResult : DialogResult
        where TArgs : BottomSheetDialogArgs<TResult>
    {
        /// <summary>
        /// Inflated in OnCreateView without attaching to the container; the dialog supplies the
        /// parent.
        /// </summary>
        [LayoutRes]
        protected abstract int LayoutResource { get; }

        /// <summary>
        /// Called from the Bundle-based OnViewCreated after ViewCleanable has been cleared, with
        /// TArgs freshly read from Arguments; bindings made here belong on ViewCleanable so they
        /// end with the view.
        /// </summary>
        protected abstract void OnViewCreated(View view, TArgs args);

        /// <summary>
        /// Disposed in OnDestroy; because the constructor adds ViewCleanable to it, that dispose
        /// also reaches the view scope.
        /// </summary>
        protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();
        /// <summary>
        /// Cleared at the start of each OnViewCreated and again in OnDestroyView, so anything added
        /// here lasts for one view instance.
        /// </summary>
        protected CompositeCleanable ViewCleanable { get; } = new CompositeCleanable();
        /// <summary>
        /// Built over ViewCleanable, so its lifetime follows the view scope rather than the
        /// fragment.
        /// </summary>
        protected LifecycleOwner DialogViewLifecycleOwner { get; }

        /// <summary>
        /// The null-forgiving operator only changes the declared type; before attach or after
        /// detach the base may still return null.
        /// </summary>
        public new Android.Content.Context Context => base.Context!;
        public new AndroidFragmentActivity Activity => base.Activity!;
        public new Android.Content.Res.Resources Resources
        {
            get
            {
                // Returns null when ViewHelper reports the fragment is not attached, instead of
                // calling base.Resources; callers must tolerate null despite the non-null type.
                if (!ViewHelper.IsAttached(this, "Fragment がアタッチされていません"))
                {
                    return null!;
                }

                return base.Resources;
            }
        }

        /// <summary>
        /// These resolve strings through the application context rather than the fragment's, so
        /// they work whether or not the fragment is attached.
        /// </summary>
        public string GetString([StringRes] int resId)
        {
            return Application.Context!.GetString(resId);
        }

        public string GetString([StringRes] int resId, params Java.Lang.Object[] formatArgs)
        {
            return Application.Context!.GetString(resId, formatArgs);
        }

        public string GetText([StringRes] int resId)
        {
            return Application.Context!.GetText(resId);
        }

        /// <summary>
        /// Nesting ViewCleanable inside LifetimeCleanable means disposing the lifetime scope also
        /// disposes the view scope.
        /// </summary>
        protected GarvivikBottomSheetDialogBase()
        {
            LifetimeCleanable.Add(ViewCleanable);
            DialogViewLifecycleOwner = new LifecycleOwner(ViewCleanable);
        }

        /// <summary>
        /// The base show methods are sealed and only forwarded. Calling them directly skips the
        /// duplicate-tag check, the target-fragment setup and the show task returned by the Async
        /// wrappers below.
        /// </summary>
        [Obsolete("ShowAsync(AppCompatActivity) または ShowAsync(Fragment) を使用してください。")]
        public sealed override void Show(AndroidFragmentManager manager, string tag)
        {
            base.Show(manager, tag);
        }

        [Obsolete("ShowAsync(AppCompatActivity) または ShowAsync(Fragment) を使用してください。")]
        public sealed override int Show(AndroidFragmentTransaction transaction, string tag)
        {
            return base.Show(transaction, tag);
        }

        [Obsolete("ShowNowAsync(AppCompatActivity) または ShowNowAsync(Fragment) を使用してください。")]
        public sealed override void ShowNow(AndroidFragmentManager manager, string tag)
        {
            base.ShowNow(manager, tag);
        }

        /// <summary>
        /// One source per instance; every show path that actually shows returns this same task,
        /// while the duplicate and not-running paths return Task.CompletedTask instead.
        /// </summary>
        private readonly TaskCompletionSource<Unit> _showEventSource = new();

        public Task ShowAsync(AppCompatActivity activity)
        {
            var manager = activity.SupportFragmentManager;
            // The tag is the runtime type's full name, so two instances of the same concrete
            // dialog type count as one. If such a dialog is already showing, nothing is shown and
            // a completed task is returned.
            var tag = GetType().FullName!;

            if (IGarvivikDialog.IsDialogShowing(manager, tag))
            {
                return Task.CompletedTask;
            }

            Show(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// ShowNow commits the fragment transaction synchronously, unlike Show; awaiting still
        /// waits for ShowEvent.
        /// </summary>
        public Task ShowNowAsync(AppCompatActivity activity)
        {
            var manager = activity.SupportFragmentManager;
            var tag = GetType().FullName!;

            if (IGarvivikDialog.IsDialogShowing(manager, tag))
            {
                return Task.CompletedTask;
            }

            ShowNow(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// When the activity is not running, the method waits for IsRunning to become true and then
        /// reruns itself whole, so the duplicate check is repeated at that moment. The task
        /// returned now is already complete and does not track the later show. The subscription is
        /// owned by pendingListenerCleanable, so clearing that scope cancels the pending show.
        /// </summary>
        public Task ShowOnRunningAsync(GarvivikActivityBase activity, CompositeCleanable pendingListenerCleanable)
        {
            var manager = activity.SupportFragmentManager;
            var tag = GetType().FullName!;

            if (IGarvivikDialog.IsDialogShowing(manager, tag))
            {
                return Task.CompletedTask;
            }

            if (!activity.IsRunning.Value)
            {
                // FirstOrDefaultAsync(x => x) emits the first true, or false if the sequence
                // completes without one; Where drops that false so completion never triggers a
                // show.
                activity.IsRunning
                        .FirstOrDefaultAsync(x => x)
                        .Where(x => x)
                        .SubscribeWeakWithLogging(_ => ShowOnRunningAsync(activity, pendingListenerCleanable).Forget())
                        .AddTo(pendingListenerCleanable);
                return Task.CompletedTask;
            }

            Show(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// Works like the CompositeCleanable overload, but assigning to the SerialDisposable
        /// disposes any earlier pending subscription, so at most one pending show per disposable
        /// exists.
        /// </summary>
        public Task ShowOnRunningAsync(GarvivikActivityBase activity, SerialDisposable pendingListenerDisposable)
        {
            var manager = activity.SupportFragmentManager;
            var tag = GetType().FullName!;

            if (IGarvivikDialog.IsDialogShowing(manager, tag))
            {
                return Task.CompletedTask;
            }

            if (!activity.IsRunning.Value)
            {
                pendingListenerDisposable.Disposable = activity.IsRunning
                                                               .FirstOrDefaultAsync(x => x)
                                                               .Where(x => x)
                                                               .SubscribeWeakWithLogging(_ => ShowOnRunningAsync(activity, pendingListenerDisposable).Forget());
                return Task.CompletedTask;
            }

            Show(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// The fragment's parent manager makes the dialog a sibling of the fragment, and the target
        /// is recorded so SetResult delivers to this fragment first.
        /// </summary>
        public Task ShowAsync(AndroidFragment fragment)
        {
            var manager = fragment.ParentFragmentManager;
            var tag = GetType().FullName!;

            if (IGarvivikDialog.IsDialogShowing(manager, tag))
            {
                return Task.CompletedTask;
            }

            // Request code 0 is what SetResult later passes on as TargetRequestCode.
            this.SetTargetFragment(fragment, 0);
            Show(manager, tag);
            return GetShowAwaiter();
        }

        public Task ShowNowAsync(AndroidFragment fragment)
        {
            var manager = fragment.ParentFragmentManager;
            var tag = GetType().FullName!;

            if (IGarvivikDialog.IsDialogShowing(manager, tag))
            {
                return Task.CompletedTask;
            }

            this.SetTargetFragment(fragment, 0);
            ShowNow(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// The fragment counterpart of the running wait; the target fragment is set only on the
        /// path that actually shows.
        /// </summary>
        public Task ShowOnRunningAsync(GarvivikFragmentBase fragment, CompositeCleanable pendingListenerCleanable)
        {
            var manager = fragment.ParentFragmentManager;
            var tag = GetType().FullName!;

            if (IGarvivikDialog.IsDialogShowing(manager, tag))
            {
                return Task.CompletedTask;
            }

            if (!fragment.IsRunning.Value)
            {
                fragment.IsRunning
                        .FirstOrDefaultAsync(x => x)
                        .Where(x => x)
                        .SubscribeWeakWithLogging(_ => ShowOnRunningAsync(fragment, pendingListenerCleanable).Forget())
                        .AddTo(pendingListenerCleanable);
                return Task.CompletedTask;
            }

            this.SetTargetFragment(fragment, 0);
            Show(manager, tag);
            return GetShowAwaiter();
        }

        public Task ShowOnRunningAsync(GarvivikFragmentBase fragment, SerialDisposable pendingListenerDisposable)
        {
            var manager = fragment.ParentFragmentManager;
            var tag = GetType().FullName!;

            if (IGarvivikDialog.IsDialogShowing(manager, tag))
            {
                return Task.CompletedTask;
            }

            if (!fragment.IsRunning.Value)
            {
                pendingListenerDisposable.Disposable = fragment.IsRunning
                                                               .FirstOrDefaultAsync(x => x)
                                                               .Where(x => x)
                                                               .SubscribeWeakWithLogging(_ => ShowOnRunningAsync(fragment, pendingListenerDisposable).Forget());
                return Task.CompletedTask;
            }

            this.SetTargetFragment(fragment, 0);
            Show(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// SetStyle must run before base.OnCreateDialog, because the dialog is built with the style
        /// and theme set at that point.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            SetStyle(STYLE_NORMAL, Theme);

            var dialog = base.OnCreateDialog(savedInstanceState)!;
            // The base OnDialogCreated hooks ShowEvent, so overrides that skip it leave the show
            // task incomplete.
            OnDialogCreated(dialog, FragmentArgs.FromArgument<TArgs>(Arguments));
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            return inflater.Inflate(LayoutResource, container, false)!;
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Clears leftovers from any previous view before the subclass hook registers new ones.
            ViewCleanable.Clear();

            var args = FragmentArgs.FromArgument<TArgs>(Arguments);
            OnViewCreated(view, args);
        }

        /// <summary>
        /// Theme handed to SetStyle in OnCreateDialog; subclasses may override it.
        /// </summary>
        public override int Theme => 2131820557;

        public Task GetShowAwaiter()
        {
            return _showEventSource.Task;
        }

        protected virtual void OnDialogCreated(Dialog dialog, TArgs args)
        {
            // Completes the shared show task when the dialog window is shown, routing SetResult
            // through UIDispatcher.DispatchAndForget.
            dialog.ShowEvent += (_, _) => UIDispatcher.DispatchAndForget(() => _showEventSource.SetResult(default), true);
        }

        /// <summary>
        /// The receiver is searched in the order target fragment, parent fragment, activity; the
        /// first one implementing IDialogResultReceiver wins, and if none does,
        /// InvalidOperationException is thrown. The result is turned into an intent using the args'
        /// ResultTypeOverride and is sent with TargetRequestCode.
        /// </summary>
        protected void SetResult(TResult result)
        {
            var args = FragmentArgs.FromArgument<TArgs>(Arguments);

            var parent = (TargetFragment as IDialogResultReceiver) ??
                         (ParentFragment as IDialogResultReceiver) ??
                         (Activity as IDialogResultReceiver) ??
                         throw new InvalidOperationException("IDialogResultReceiver is not found.");

            parent.OnDialogResult(TargetRequestCode, result.ToIntent(args.ResultTypeOverride));
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Clearing rather than disposing keeps the view scope usable for the next
            // OnViewCreated.
            ViewCleanable.Clear();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Disposes both scopes, since ViewCleanable is nested inside LifetimeCleanable.
            LifetimeCleanable.Dispose();
        }
    }
}
