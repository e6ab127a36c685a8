/*
 * Base class for alert-style dialog fragments that read their settings from a serialized TArgs in
 * the fragment's Arguments. OnCreateDialog unpacks those args, applies the title, message and
 * cancelability, lets the subclass add content through BuildDialog, and then calls
 * OnDialogCreated, whose show handler applies theme colors and completes the task returned by
 * every Show variant. Each Show variant tags the fragment with its concrete type's full name and
 * does nothing if a dialog with that tag is already showing; the OnRunning variants wait until the
 * host reports it is running. Results leave through SetResult to the first IDialogResultReceiver
 * found, and results coming in are routed by result type to handlers added with
 * RegisterOnViewResult.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.Button;
using Garvivik.Client.Data;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Themes;
using Garvivik.Shared.Media;
using Application = Android.App.Application;
using Object = Java.Lang.Object;

namespace Garvivik.Client.Droid.Views
{
#pragma warning disable CA1001 // IDisposable を実装してください
    public abstract class GarvivikDialogBase<TArgs, TResult> : DialogFragment, IGarvivikDialog, IAvoidNotAttachedFragment, IDialogResultReceiver
#pragma warning restore CA1001 // IDisposable を実装してください
        where TArgs : DialogArgs<TResult>
        where TResult : DialogResult
    {
        /// <summary>
        /// Called from OnCreateDialog after the title, message and Cancelable are applied and
        /// before the builder creates the dialog, so subclasses add their buttons or items here.
        /// </summary>
        protected abstract void BuildDialog(AlertDialog.Builder builder, TArgs args);

        /// <summary>
        /// Completed by the dialog's show event, or at once if the fragment is detached by then; it
        /// is never reset, so every awaiter on this instance sees only the first show, and
        /// TrySetResult makes later shows harmless.
        /// </summary>
        private readonly TaskCompletionSource<Unit> _showEventSource = new TaskCompletionSource<Unit>();

        /// <summary>
        /// Keyed by the result type's full name, so registering a second handler for the same
        /// ViewResult type replaces the first.
        /// </summary>
        private readonly Dictionary<string, Action<Intent>> _onViewResultByResultType =
            new Dictionary<string, Action<Intent>>();

        /// <summary>
        /// Fragment のライフタイムに合わせて Dispose するリソースをまとめて扱うためのコンポジットを取得します。
        /// </summary>
        protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();

        /// <summary>
        /// Dialog の View のライフタイムに合わせて Dispose するリソースをまとめて扱うためのコンポジットを取得します。
        /// </summary>
        protected CompositeCleanable ViewCleanable { get; } = new CompositeCleanable();

        protected GarvivikDialogBase()
        {
            // Nesting the view composite inside the lifetime composite means OnDestroy also
            // disposes view-scoped resources, while OnDestroyView only clears them.
            LifetimeCleanable.Add(ViewCleanable);
            DialogViewLifecycleOwner = new LifecycleOwner(ViewCleanable);
        }

        protected LifecycleOwner DialogViewLifecycleOwner { get; }

        /// <summary>
        /// When a subclass returns a view here, OnDialogCreated asks for a visible soft keyboard,
        /// the show handler opens the keyboard on it, and OnResume requests focus for it; the
        /// default null turns all of that off.
        /// </summary>
        protected virtual View? KeyboardFocusedControl => null;

        // Context, Activity, Resources を参照する際は ViewHelper.IsAttached を参照してください。
        public new Context? Context => base.Context;
        /// <summary>
        /// The null-forgiving operator only silences the nullability warning; this still returns
        /// null while the fragment is detached.
        /// </summary>
        public new FragmentActivity Activity => base.Activity!;
        /// <summary>
        /// Returns null instead of calling the base property when the fragment is not attached.
        /// </summary>
        public new Resources? Resources => this.IsAttached() ? base.Resources : null;

        /// <summary>
        /// Strings come from the application context rather than the fragment, so these helpers
        /// also work while the fragment is detached.
        /// </summary>
        public string GetString([StringRes] int resId) => Application.Context.GetString(resId);
        public string GetString([StringRes] int resId, params Object[] formatArgs) => Application.Context.GetString(resId, formatArgs);
        public string? GetText([StringRes] int resId) => Application.Context.GetText(resId);

        /// <summary>
        /// The stored handler converts the incoming Intent to TViewResult and runs the action
        /// through AntiMultiOperation with ConflictAction.NoExecution.
        /// </summary>
        protected void RegisterOnViewResult<TViewResult>(Action<TViewResult> action)
            where TViewResult : ViewResult
        {
            _onViewResultByResultType[typeof(TViewResult).FullName!] = intent =>
                PlatformGarvivikApplication.Current.AntiMultiOperation.Invoke(
                    () => action(ViewResult.FromIntent<TViewResult>(intent)!),
                    AntiMultiOperation.ConflictAction.NoExecution);
        }

        /// <summary>
        /// Async form of the handler above; the returned task is passed to Forget, so result
        /// dispatch does not wait for the action to finish.
        /// </summary>
        protected void RegisterOnViewResult<TViewResult>(Func<TViewResult, Task> action)
            where TViewResult : ViewResult
        {
            _onViewResultByResultType[typeof(TViewResult).FullName!] = intent =>
                PlatformGarvivikApplication.Current.AntiMultiOperation.InvokeAsync(
                        () => action(ViewResult.FromIntent<TViewResult>(intent)!),
                        AntiMultiOperation.ConflictAction.NoExecution)
                    .Forget();
        }

        /// <summary>
        /// Looks up a handler by the result type carried in the Intent; a null type or an
        /// unregistered one skips the handler, and the base call runs in every case.
        /// </summary>
        public sealed override void OnActivityResult(int requestCode, int resultCode, Intent? data)
        {
            var resultType = ViewResult.GetResultType(data);
            if (resultType != null && _onViewResultByResultType.TryGetValue(resultType, out var action))
                action(data!);

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Receives results that child dialogs send through SetResult and routes them with the same
        /// table, without a base call.
        /// </summary>
        void IDialogResultReceiver.OnDialogResult(int requestCode, Intent? data)
        {
            var resultType = ViewResult.GetResultType(data);
            if (resultType != null && _onViewResultByResultType.TryGetValue(resultType, out var action))
                action(data!);
        }

        /// <summary>
        /// The inherited Show overloads are sealed and marked obsolete because they skip the
        /// duplicate-tag check and return nothing that can be awaited.
        /// </summary>
        [Obsolete("ShowAsync(AppCompatActivity) または ShowAsync(Fragment) を使用してください。")]
        public sealed override void Show(FragmentManager manager, string tag) => base.Show(manager, tag);

        [Obsolete("ShowAsync(AppCompatActivity) または ShowAsync(Fragment) を使用してください。")]
        public sealed override int Show(FragmentTransaction transaction, string tag) => base.Show(transaction, tag);

        [Obsolete("ShowNowAsync(AppCompatActivity) または ShowNowAsync(Fragment) を使用してください。")]
        public sealed override void ShowNow(FragmentManager manager, string tag) => base.ShowNow(manager, tag);

        public override void OnResume()
        {
            base.OnResume();

            // The control is read now, but the focus request is queued through UIDispatcher, so it
            // runs after OnResume returns.
            var keyboardFocused = KeyboardFocusedControl;
            UIDispatcher.DispatchAndForget(() => keyboardFocused?.RequestFocus());
        }

        /// <summary>
        /// The tag is the concrete type's full name, so at most one dialog of a given type is shown
        /// per fragment manager; a duplicate call returns a completed task and shows nothing.
        /// </summary>
        public Task ShowAsync(AppCompatActivity activity)
        {
            var manager = activity.SupportFragmentManager;
            var tag = GetType().FullName!;
            if (IGarvivikDialog.IsDialogShowing(manager, tag))
                return Task.CompletedTask;

            base.Show(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// Same as ShowAsync, but the fragment transaction is run at once by ShowNow instead of
        /// being queued.
        /// </summary>
        public Task ShowNowAsync(AppCompatActivity activity)
        {
            var manager = activity.SupportFragmentManager;
            var tag = GetType().FullName!;
            if (IGarvivikDialog.IsDialogShowing(manager, tag))
                return Task.CompletedTask;

            base.ShowNow(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// Returns false only when a dialog of this type is already showing; it also returns true
        /// when the show is deferred, and in that case it does not wait for the dialog to appear.
        /// </summary>
        public async Task<bool> ShowOnRunningAsync(GarvivikActivityBase activity, CompositeCleanable pendingListenerCleanable)
        {
            var manager = activity.SupportFragmentManager;
            var tag = GetType().FullName!;
            if (IGarvivikDialog.IsDialogShowing(manager, tag))
                return false;

            if (!activity.IsRunning.Value)
            {
                // FirstOrDefaultAsync(x => x) takes the first true value, or false if the sequence
                // ends without one, which Where drops; the callback then calls this method again
                // so the duplicate check runs a second time. Disposing pendingListenerCleanable
                // cancels the pending show.
                activity.IsRunning
                    .FirstOrDefaultAsync(x => x)
                    .Where(x => x)
                    .SubscribeWeakWithLogging(_ =>
                    {
                        // キャンセル可能であるため Forget は問題無い
                        ShowOnRunningAsync(activity, pendingListenerCleanable).Forget();
                    })
                    .AddTo(pendingListenerCleanable);
                return true;
            }

            base.Show(manager, tag);
            await GetShowAwaiter();
            return true;
        }

        /// <summary>
        /// Assigning to the SerialDisposable disposes any earlier pending subscription, so only the
        /// latest deferred request for this holder still waits for the activity to run.
        /// </summary>
        public Task ShowOnRunningAsync(GarvivikActivityBase activity, SerialDisposable pendingListenerDisposable)
        {
            var manager = activity.SupportFragmentManager;
            var tag = GetType().FullName!;
            if (IGarvivikDialog.IsDialogShowing(manager, tag))
                return Task.CompletedTask;

            if (!activity.IsRunning.Value)
            {
                pendingListenerDisposable.Disposable = activity.IsRunning
                    .FirstOrDefaultAsync(x => x)
                    .Where(x => x)
                    .SubscribeWeakWithLogging(_ =>
                    {
                        // キャンセル可能であるため Forget は問題無い
                        ShowOnRunningAsync(activity, pendingListenerDisposable).Forget();
                    });
                return Task.CompletedTask;
            }

            base.Show(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// Uses the fragment's parent manager and makes the fragment the target with request code
        /// 0, so SetResult delivers the result to that fragment if it implements
        /// IDialogResultReceiver.
        /// </summary>
        public Task ShowAsync(Fragment fragment)
        {
            var manager = fragment.ParentFragmentManager;
            var tag = GetType().FullName!;
            if (IGarvivikDialog.IsDialogShowing(manager, tag))
                return Task.CompletedTask;

            SetTargetFragment(fragment, requestCode: 0);
            base.Show(manager, tag);
            return GetShowAwaiter();
        }

        public Task ShowNowAsync(Fragment fragment)
        {
            var manager = fragment.ParentFragmentManager;
            var tag = GetType().FullName!;
            if (IGarvivikDialog.IsDialogShowing(manager, tag))
                return Task.CompletedTask;

            SetTargetFragment(fragment, requestCode: 0);
            base.ShowNow(manager, tag);
            return GetShowAwaiter();
        }

        /// <summary>
        /// Fragment version of the deferred show; the target fragment is set only when the dialog
        /// is actually shown, not while it waits.
        /// </summary>
        public Task ShowOnRunningAsync(GarvivikFragmentBase fragment, CompositeCleanable pendingListenerCleanable)
        {
            var manager = fragment.ParentFragmentManager;
            var tag = GetType().FullName!;
            if (IGarvivikDialog.IsDialogShowing(manager, tag))
                return Task.CompletedTask;

            if (!fragment.IsRunning.Value)
            {
                fragment.IsRunning
                    .FirstOrDefaultAsync(x => x)
                    .Where(x => x)
                    .SubscribeWeakWithLogging(_ =>
                    {
                        // キャンセル可能であるため Forget は問題無い
                        ShowOnRunningAsync(fragment, pendingListenerCleanable).Forget();
                    })
                    .AddTo(pendingListenerCleanable);
                return Task.CompletedTask;
            }

            SetTargetFragment(fragment, requestCode: 0);
            base.Show(manager, tag);
            return GetShowAwaiter();
        }

        public Task ShowOnRunningAsync(GarvivikFragmentBase fragment, SerialDisposable pendingListenerDisposable)
        {
            var manager = fragment.ParentFragmentManager;
            var tag = GetType().FullName!;
            if (IGarvivikDialog.IsDialogShowing(manager, tag))
                return Task.CompletedTask;

            if (!fragment.IsRunning.Value)
            {
                pendingListenerDisposable.Disposable = fragment.IsRunning
                    .FirstOrDefaultAsync(x => x)
                    .Where(x => x)
                    .SubscribeWeakWithLogging(_ =>
                    {
                        // キャンセル可能であるため Forget は問題無い
                        ShowOnRunningAsync(fragment, pendingListenerDisposable).Forget();
                    });
                return Task.CompletedTask;
            }

            SetTargetFragment(fragment, requestCode: 0);
            base.Show(manager, tag);
            return GetShowAwaiter();
        }

        public sealed override global::Android.App.Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            // Args are unpacked from Arguments each time the dialog is created, so a recreated
            // fragment rebuilds the same dialog.
            var args = FragmentArgs.FromArgument<TArgs>(Arguments)!;
            var builder = new AlertDialog.Builder(RequireContext())
                .SetTitle(args.Title!);
            // The message is set only when it is non-empty, so list dialogs that pass null keep
            // room for their items.
            if (!string.IsNullOrEmpty(args.Message))
                builder.SetMessage(args.Message!);

            Cancelable = args.Cancelable;

            BuildDialog(builder, args);

            var dialog = builder.Create();
            // Runs before the dialog is returned, so the ShowEvent handler is attached before the
            // framework shows the dialog.
            OnDialogCreated(dialog, args);

            return dialog;
        }

        /// <summary>
        /// Every call returns the same task, which completes on the first show.
        /// </summary>
        public Task GetShowAwaiter() => _showEventSource.Task;

        protected virtual void OnDialogCreated(AlertDialog dialog, TArgs args)
        {
            var keyboardFocused = KeyboardFocusedControl;
            if (keyboardFocused != null)
                dialog.Window?.SetSoftInputMode(SoftInput.StateVisible);

            dialog.ShowEvent += (_, __) =>
            {
                // If the fragment is already detached, the awaiter is completed without theming.
                if (!this.IsAttached())
                {
                    _showEventSource.TrySetResult(Unit.Default);
                    return;
                }

                SetThemeAppearance(dialog, args, this.RequireContext().GetGarvivikTheme());

                // Completion and the keyboard request are queued through UIDispatcher, so they run
                // after the theme is applied and the show handler returns.
                UIDispatcher.DispatchAndForget(() =>
                {
                    _showEventSource.TrySetResult(Unit.Default);
                    if (keyboardFocused != null)
                    {
                        var imm = InputMethodManager.FromContext(dialog.Context);
                        imm?.ShowSoftInput(keyboardFocused, ShowFlags.Implicit);
                    }
                });
            };
        }

        /// <summary>
        /// Tints the positive, negative and neutral buttons and, for list dialogs, the check marks
        /// of list rows with the theme's main color.
        /// </summary>
        protected virtual void SetThemeAppearance(AlertDialog dialog, TArgs args, IGarvivikTheme theme)
        {
            void ApplyColor(Button? button)
            {
                if (button is null)
                    return;

                // The first matching state wins: an enabled button uses the theme's main color,
                // and the negated attribute matches any button that is not enabled, which is shown
                // in gray.
                var colorStateList = new ColorStateList(new[]
                {
                    new[] { global::Android.Resource.Attribute.StateEnabled },
                    new[] { -global::Android.Resource.Attribute.StateEnabled },
                }, new[]
                {
                    (int)theme.MainColor.ToAndroidColor(),
                    (int)KnownColors.Gray.ToAndroidColor(),
                });
                button.SetTextColor(colorStateList);

                if (button is MaterialButton materialButton)
                    materialButton.RippleColor = ColorStateList.ValueOf(theme.GetHighlightBackgroundColor());
            }

            ApplyColor(dialog.GetButton((int) DialogButtonType.Positive));
            ApplyColor(dialog.GetButton((int) DialogButtonType.Negative));
            ApplyColor(dialog.GetButton((int) DialogButtonType.Neutral));

            // Plain message dialogs have no list, so only the buttons are tinted.
            if (dialog.ListView is null)
                return;

            var neutralColor = ContextCompat.GetColor(dialog.Context, Resource.Color.__xa_darkGray);
            // Only rows that already exist as children of the list are tinted; each
            // CheckedTextView uses the main color when checked and dark gray otherwise.
            for (var i = 0; i < dialog.ListView.ChildCount; i++)
            {
                var child = dialog.ListView.GetChildAt(i);
                if (child is CheckedTextView textView)
                {
                    textView.CompoundDrawableTintList =
                        textView.CheckMarkTintList =
                            theme.MainColor.ToColorStateList(global::Android.Resource.Attribute.StateChecked, neutralColor);
                }
            }
        }

        /// <summary>
        /// Passes the result, encoded with the args' ResultTypeOverride, to the target fragment,
        /// the parent fragment or the activity, in that order, using the first one that implements
        /// IDialogResultReceiver; if none does, it throws InvalidOperationException.
        /// </summary>
        protected void SetResult(TResult result)
        {
            var args = FragmentArgs.FromArgument<TArgs>(Arguments)!;

            var callbackReceiver = TargetFragment as IDialogResultReceiver ??
                                   ParentFragment as IDialogResultReceiver ??
                                   Activity as IDialogResultReceiver ??
                                   throw new InvalidOperationException("IDialogResultReceiver is not found.");
            callbackReceiver.OnDialogResult(TargetRequestCode, result.ToIntent(args.ResultTypeOverride));
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // ダイアログの Dismiss/Show で View のライフタイムに合わせて Dispose したい場合の受け皿
            ViewCleanable.Clear();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Fragment のライフタイムに合わせて Dispose したい場合の受け皿
            LifetimeCleanable.Dispose();
        }
    }
}
