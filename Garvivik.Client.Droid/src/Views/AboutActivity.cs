/*
 * Builds the Android "about" screen as a list of rows: version, inquiry, social links, sharing,
 * store review, legal pages, licenses, manual sync, purchase restore, attachment cache
 * invalidation and restart. The view model is initialized in the background, and GetItemsCore
 * yields no rows until its Prepared flag is true; after that it yields a fixed sequence of rows,
 * each with an async click action. The sync, restore and cache actions show a communicating
 * progress dialog, await the view model, then return to the main thread before showing a dialog or
 * notification. Manual sync sends its result dialogs through InvokeViewActionAsync, which also
 * waits for the activity to be running. The first row has its own view type and view holder: it
 * follows a reactive description and opens the about-us screen after a five-second press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop.Platform;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Reactive;
using Nito.AsyncEx;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_about", ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class AboutActivity : ListViewActivityBase<AboutActivity.Args, AboutViewModel>
    {
        /// <summary>
        /// Carries no data; it exists so the screen can be opened through ActivityArgs like the
        /// other activities.
        /// </summary>
        public class Args : ActivityArgs<AboutActivity>
        {
            public Args() {}
        }

        /// <summary>
        /// OK-only dialog with an empty title, used by RestorePurchasesAsync to show either the
        /// success text or the view model's error message.
        /// </summary>
        public class RecoveryDialog : OkOnlyDialog
        {
            public static RecoveryDialog Create(Context context, string message)
                => OkOnlyDialog.Create<RecoveryDialog, AnonymousResult>("", message, context.GetString(Resource.String.Aboutactivity_recovery_buttonTitle), true);
        }

        /// <summary>
        /// Shown by SynchronizeAsync when the view model reports a successful manual sync.
        /// </summary>
        public class SyncSucceededDialog : OkOnlyDialog
        {
            public static SyncSucceededDialog Create(Context context)
                => OkOnlyDialog.Create<SyncSucceededDialog, AnonymousResult>("", context.GetString(Resource.String.Aboutactivity_descriptionForSyncSucceeded), context.GetString(Resource.String.Aboutactivity_descriptionForSyncSucceededOkButton), true);
        }

        /// <summary>
        /// Two-button dialog for a failed manual sync. Its nested Result type is distinct from the
        /// other dialogs' AnonymousResult, so the handler registered in the constructor receives
        /// only this dialog's result.
        /// </summary>
        public class SyncFailedDialog : OkCancelDialog
        {
            public static SyncFailedDialog Create(Context context)
                => OkCancelDialog.Create<SyncFailedDialog, Result>(context.GetString(Resource.String.Aboutactivity_descriptionForSyncFailedTitle),
                                                                   context.GetString(Resource.String.Aboutactivity_descriptionForSyncFailedDescription),
                                                                   context.GetString(Resource.String.Aboutactivity_descriptionForSyncFailedCancelButton),
                                                                   context.GetString(Resource.String.Aboutactivity_descriptionForSyncFailedOkButton));

            public class Result : AnonymousResult {}
        }

        protected override ToolbarType ToolbarType => ToolbarType.Back;
        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// Used by the two social rows, which open them through OpenUrlAsync.
        /// </summary>
        private const string _twitterUrl = "https://twitter.com/ExampleNotebookJP";
        private const string _facebookUrl = "https://ja-jp.facebook.com/ExampleNotebook";

        /// <summary>
        /// Both registrations happen at construction, so they are in place before any custom tab or
        /// dialog result is delivered to this activity.
        /// </summary>
        public AboutActivity()
        {
            UrlHelper.RegisterCustomTabsResultAction(this);

            // OnComplete handles the sync-failed dialog's result. Cancel does nothing, and the
            // other button opens the inquiry screen with the ManualSynchronizationError kind.
            void OnComplete(SyncFailedDialog.Result result)
            {
                if (result.IsCanceled) {
                    return;
                }

                StartActivity(new InquiryActivity.Args(Shared.InquiryKind.ManualSynchronizationError).ToIntent(this));
            }

            // The lambda contains no await, so OnComplete runs synchronously and the returned task
            // is already complete.
            RegisterOnViewResult<SyncFailedDialog.Result>(async x => OnComplete(x));
        }

        protected override AboutViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new AboutViewModel(lifecycle);

        /// <summary>
        /// InitializeAsync is fire-and-forget here; until it sets Prepared, GetItemsCore yields an
        /// empty list.
        /// </summary>
        protected override void InitializeViewModel(AboutViewModel viewModel, Args args)
            => viewModel.InitializeAsync().Forget();

        /// <summary>
        /// FirstOrDefaultAsync waits for IsRunning to emit true. If the sequence completes without
        /// a true value, it returns the default false and the action is skipped. Otherwise the
        /// action runs after switching to the main thread.
        /// </summary>
        private async Task InvokeViewActionAsync(Func<Task> action)
        {
            if (await IsRunning.FirstOrDefaultAsync(x => x)) {
                await UIDispatcher.OnMainThread();
                await action();
            }
        }

        /// <summary>
        /// Rows come out in display order. HasDivider starts the social, legal and maintenance
        /// groups.
        /// </summary>
        protected override IEnumerable<IListViewItem> GetItemsCore()
        {
            // Rows need ViewModel values such as the version number and inquiry id, so none are
            // produced before preparation finishes.
            if (!ViewModel.Prepared.Value) {
                yield break;
            }

            yield return new OpenAboutUsListViewItem(GetString(Resource.String.Aboutactivity_aboutGarviVik), ViewModel.VersionNumber);

            // Shows ViewModel.InquiryId as secondary text and opens the inquiry screen with the
            // LegacyWebQuestion kind. The sync-failed dialog uses ManualSynchronizationError
            // instead.
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_inquiry), ViewModel.InquiryId, async () => {
                StartActivity(new InquiryActivity.Args(Shared.InquiryKind.LegacyWebQuestion).ToIntent(this));
            });

            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_twitter), null, () => OpenUrlAsync(_twitterUrl)) { HasDivider = true };
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_facebook), null, () => OpenUrlAsync(_facebookUrl));

            // アプリを友達に教える
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_sendToFriends), null, () => RecommendToFriends());

            // レビューを書く
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_writeComment), null, () => OpenStore());

            // ご利用規約ページ
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_termsOfService), null, () => OpenUrlAsync(GarvivikResources.TermsUrl)) { HasDivider = true };

            // プライバシーポリシー
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_privacyPolicy), null, () => OpenUrlAsync(GarvivikResources.PrivacyPolicyUrl));

            // 注記
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_notation), null, () => OpenUrlAsync(GarvivikResources.NotationUrl));

            // サードパーティの ライセンス情報
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_license), null, async () => {
                StartActivity(new LicenseActivity.Args().ToIntent(this));
            });

            // 情報を手動同期
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_manualSynchronizeTitle), null, () => SynchronizeAsync()) { HasDivider = true };

            // Method groups are passed directly because they already have the Func<Task> shape the
            // row expects.
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_recovery), null, RestorePurchasesAsync);

            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_invalidateAttachmentCaches), null, InvalidateAttachmentCachesAsync);

            // 再起動
            yield return new ListViewItem.Navigation(GetString(Resource.String.Aboutactivity_restartTitle), null, ViewModel.Restart);
        }

        /// <summary>
        /// Because of ConfigureAwait(false), code after the view model call may run off the main
        /// thread. For that reason the progress dialog is closed only while the activity is
        /// running, and every later dialog goes through InvokeViewActionAsync, which switches back
        /// to the main thread.
        /// </summary>
        private async Task SynchronizeAsync()
        {
            try {
                var progress = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this);
                bool succeeded;
                try {
                    succeeded = await ViewModel.SynchronizeAsync().ConfigureAwait(false);
                } finally {
                    // This also waits on IsRunning, so the progress indicator is not disposed
                    // while the activity is not running.
                    if (await IsRunning.FirstOrDefaultAsync(x => x)) {
                        progress.Dispose();
                    }
                }

                if (succeeded) {
                    await InvokeViewActionAsync(() => SyncSucceededDialog.Create(this).ShowAsync(this));
                } else {
                    await InvokeViewActionAsync(() => ShowSyncFailedDialogAsync(this));
                }
            } catch (Exception e) {
                Logger.Warn(Logger.StringifyException("手動同期に失敗しました。", e));
                await InvokeViewActionAsync(() => ShowSyncFailedDialogAsync(this));
            }

            // Takes the activity explicitly so both the normal and exception paths build and show
            // the dialog the same way.
            Task ShowSyncFailedDialogAsync(GarvivikActivityBase activity)
                => SyncFailedDialog.Create(activity).ShowAsync(activity);
        }

        private async Task RestorePurchasesAsync()
        {
            // The log is flushed before and after the view model call, so these entries are
            // written out even if the restore never returns.
            Logger.Info("RestorePurchasesAsync started.");
            Logger.FlushLog();

            // Both the view model call and the result dialog's awaited ShowAsync sit inside this
            // using block, so the progress indicator is disposed only after that ShowAsync
            // completes.
            using (await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this)) {
                var result = await ViewModel.RestorePurchasesAsync();
                Logger.Info("RestorePurchasesAsync completed.");
                Logger.FlushLog();
                await UIDispatcher.OnMainThread();
                // On success the localized restore text is shown; otherwise the view model's
                // ErrorMessage is passed as the dialog body.
                var message = result.IsSucceeded ? Resources.GetString(Resource.String.Aboutactivity_restoreSucceeded) : result.ErrorMessage;
                await RecoveryDialog.Create(this, message).ShowAsync(this);
                return;
            }
        }

        private async Task InvalidateAttachmentCachesAsync()
        {
            // Once the view model finishes, the info notification is pushed on the main thread
            // while the progress indicator is still shown.
            using (await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(this)) {
                await ViewModel.InvalidateAttachmentCachesAsync();
                await UIDispatcher.OnMainThread();
                GarvivikApplication.Current.GarvivikNotification.PushInfo(GetString(Resource.String.Aboutactivity_invalidateAttachmentCachesPushMessage));
            }
        }

        /// <summary>
        /// View types are type hash codes, so this check must use the same expression as
        /// OpenAboutUsListViewItem.ViewType. All other types fall through to the base holder
        /// factory.
        /// </summary>
        protected override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int typeHashCode)
        {
            if (typeHashCode == typeof(OpenAboutUsListViewItem).GetHashCode()) {
                return new OpenAboutUsViewHolder(this, ViewLifecycleOwner);
            }

            return base.OnCreateViewHolder(parent, typeHashCode);
        }

        /// <summary>
        /// Opens the page in a custom tab; results come back through the action registered in the
        /// constructor.
        /// </summary>
        private Task OpenUrlAsync(string url)
            => UrlHelper.OpenUrlUsingCustomTabsAsync(url, this);

        /// <summary>
        /// Starting an intent that no installed activity can handle would throw
        /// ActivityNotFoundException on Android. So the query with MatchAll decides between
        /// launching the store and pushing a critical notification.
        /// </summary>
        private Task OpenStore()
        {
            var intent = StoreAccess.GetOpenStoreIntentAsync(Application.Context.PackageName);
            var queryIntentActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchAll);
            if (queryIntentActivities.Any()) {
                StartActivity(intent);
            } else {
                GarvivikApplication.Current.GarvivikNotification.PushCritical(GetString(Resource.String.Aboutactivity_failureLaunchGooglePlay));
            }
            return Task.CompletedTask;
        }

        // アプリを友達に教えるボタンきたら
        private Task RecommendToFriends()
        {
            // Wrapped in a chooser titled with the row's own label, so the user picks the app that
            // sends the recommendation.
            var intent = StoreAccess.GetRecommendToFriendsIntent(this);
            StartActivity(Intent.CreateChooser(intent, GetString(Resource.String.Aboutactivity_sendToFriends)));
            return Task.CompletedTask;
        }

        private partial class OpenAboutUsListViewItem : IListViewItem
        {
            bool IListViewItem.IsClickable => false;

            int IListViewItem.ViewType => typeof(OpenAboutUsListViewItem).GetHashCode();

            bool IListViewItem.HasDivider { get; }

            IReadOnlyReactiveProperty<bool> IListViewItem.IsVisible { get; } = new ReactiveProperty<bool>(true);

            IReadOnlyReactiveProperty<bool> IListViewItem.Enabled { get; } = new ReactiveProperty<bool>(true);

            public string Title { get; }

            public IReadOnlyReactiveProperty<string> Description { get; }

            /// <summary>
            /// The string form wraps the text in a ReactiveProperty, so Description is always
            /// observable and the holder binds both forms the same way.
            /// </summary>
            public OpenAboutUsListViewItem(string title, string description = "")
                : this(title, new ReactiveProperty<string>(description))
            {
            }

            public OpenAboutUsListViewItem(string title, IReadOnlyReactiveProperty<string> description)
            {
                Title = title;
                Description = description;
            }

            Task IListViewItem.OnClick()
                => Task.CompletedTask;
        }

        private partial class OpenAboutUsViewHolder : ListViewItemViewHolder<Controls.TwoLineListItem, OpenAboutUsListViewItem>
        {
            private readonly AboutViewModel _viewModel;
            /// <summary>
            /// Assigning a new subscription in Bind disposes the previous one, so a reused holder
            /// stops following the old item's description.
            /// </summary>
            private readonly SerialDisposable _onContentChanged;
            /// <summary>
            /// The pending press timer, or null when no finger is down.
            /// </summary>
            private LongTap _longTap;

            public OpenAboutUsViewHolder(AboutActivity activity, ILifecycleOwner owner) : base(owner, new Controls.TwoLineListItem(activity))
            {
                _viewModel = activity.ViewModel;
                _onContentChanged = new SerialDisposable();
                // Holding the row for the long tap's duration opens the about-us screen; lifting the
                // finger (or a cancelled touch) before then stops it.
                ItemView.Touch += (_, e) => {
                    switch (e.Event.ActionMasked) {
                        case MotionEventActions.Down:
                            // Any earlier timer is cancelled first, so repeated Down events never
                            // leave two timers that could each open the screen. Move events are
                            // ignored, so sliding the finger keeps the timer running.
                            _longTap?.Cancel();
                            _longTap = new LongTap(() => activity.StartActivity(new AboutUsActivity.Args().ToIntent(activity)));
                            break;
                        case MotionEventActions.Up:
                        case MotionEventActions.Cancel:
                            _longTap?.Cancel();
                            _longTap = null;
                            break;
                    }
                };
            }

            /// <summary>
            /// Description updates flow into the view until the Prepared stream, filtered by
            /// SkipLatestValueOnSubscribe, emits. SubscribeWeakWithLogging attaches the handler.
            /// </summary>
            protected override void Bind(OpenAboutUsListViewItem viewItem, ViewStates iconVisibility)
            {
                ItemView.IconVisibility = iconVisibility;
                ItemView.Title = viewItem.Title;
                _onContentChanged.Disposable = viewItem.Description
                    .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                    .SubscribeWeakWithLogging(x => ItemView.Description = x);
            }

            /// <summary>
            /// After the SerialDisposable is disposed, any later assignment to it is disposed at
            /// once, so a Bind after Cleanup leaves no live subscription.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();
                _onContentChanged.Dispose();
            }

            /// <summary>
            /// A one-shot timer observed on the main thread. If it fires, it starts the action and
            /// then releases itself.
            /// </summary>
            private class LongTap
            {
                /// <summary>
                /// The row must be held for 5000 ms, that is five seconds, before the about-us
                /// screen opens.
                /// </summary>
                private static readonly TimeSpan _longTapDuration = TimeSpan.FromMilliseconds(5000);

                private IDisposable _longTapListener;

                public LongTap(Action onLongTapped)
                {
                    _longTapListener = Observable.Timer(_longTapDuration)
                        .ObserveOnMainThread()
                        .SubscribeWeakWithLogging(_ => {
                            onLongTapped();
                            // Releasing the subscription after the action and nulling the field
                            // means a later Cancel from an Up event has nothing left to dispose.
                            Cancel();
                        });
                }

                /// <summary>
                /// Dispose and nulling make repeated calls no-ops, which the touch handler relies
                /// on when Up follows a timer that has already fired.
                /// </summary>
                public void Cancel()
                {
                    _longTapListener?.Dispose();
                    _longTapListener = null;
                }
            }
        }
    }
}
