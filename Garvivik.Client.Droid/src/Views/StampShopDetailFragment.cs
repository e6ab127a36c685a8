/*
 * Shows the detail screen for one stamp set in the shop, with its name, description, stamp images,
 * external links, related items and a single action button whose label and colour depend on
 * ownership and download status. A view model loaded from the fragment arguments publishes a State
 * stream, an Item stream and notifications, and SetupView subscribes to all three. State switches
 * between a progress dialog, the content and an error area. Each new item rebuilds the content,
 * starts background image loads that are cancelled through one token source, and recomputes the
 * button from two combined status streams. Tapping a related item pushes another instance of this
 * fragment onto the activity's navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using MessagePack;
using Mio;

namespace Garvivik.Client.Droid.Views {
    /// <summary>
    /// The view model is created in CreateViewModel and started in InitializeViewModel. Every UI
    /// subscription is tied to SetupViewCleanable or ViewCleanable, so it ends with the view.
    /// </summary>
    public class StampShopDetailFragment : ViewModelFragmentBase<StampShopDetailFragment.Args, StampShopDetailViewModel> {
        /// <summary>
        /// Parameters is serialized at MessagePack key 0. Renumbering the key changes the
        /// serialized form that the fragment is rebuilt from.
        /// </summary>
        [MessagePackObject]
        public class Args : FragmentArgs<StampShopDetailFragment> {
            [Key(0)]
            public StampShopDetailViewModel.IParameters Parameters { get; set; }
        }

        private readonly SerialDisposable _itemListener = new SerialDisposable();
        /// <summary>
        /// Passed to ShowOnRunningAsync for each notification. The SetupView teardown sets its
        /// Disposable to null, which disposes whatever it holds when the view goes away.
        /// </summary>
        private readonly SerialDisposable _pendingShowNotificationDialog = new SerialDisposable();

        private RelatedItemAdapter _relatedItemAdapter;
        /// <summary>
        /// Handle returned by showing the progress dialog, or null when none is tracked. The state
        /// handler checks for null before showing, and nulls the field after disposing, so at most
        /// one dialog is tracked at a time.
        /// </summary>
        private IDisposable _loadingIndicator;

        private ViewHolder _viewHolder;

        protected override int LayoutResource => Resource.Layout.StampShopDetailFragment;
        protected override bool RequireApplicationStarted => true;
        protected override bool RequireReloadOnResumed => false;

        /// <summary>
        /// Emits once each time the state becomes Loaded or Offline. These are the two states in
        /// which the state handler disposes the progress dialog.
        /// </summary>
        protected override IObservable<Unit> BlockInteractionUntilObservable => ViewModel.State
            .Where(x => (x == StampShopDetailState.Loaded) || (x == StampShopDetailState.Offline))
            .Select(_ => Unit.Default);

        /// <summary>
        /// Wiring happens here rather than in an override. The view-created callback is subscribed
        /// weakly and lives as long as the fragment instance, not just one view.
        /// </summary>
        public StampShopDetailFragment() {
            UrlHelper.RegisterCustomTabsResultAction(this);

            OnViewCreatedAsObservable.SubscribeWeakWithLogging(_ => OnViewCreated()).AddTo(LifetimeCleanable);
        }

        protected override StampShopDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle) {
            return new StampShopDetailViewModel(this);
        }

        /// <summary>
        /// The analytics event is tracked only when the parameters carry a commodity id. For
        /// example, a commodity id whose value is 42 is tracked as "stamp.commodity.42". Loading is
        /// fire-and-forget, and its progress reaches the UI only through the State stream.
        /// </summary>
        protected override void InitializeViewModel(StampShopDetailViewModel viewModel, Args args) {
            if (args.Parameters.GetCommodityId() is { } commodityId) {
                GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new Garvivik.Client.Infrastructures.Tracking.View.ShopItem($"stamp.commodity.{StampSetCommodityId.UnsafeGetValue(commodityId)}"));
            }

            viewModel.InitializeAsync(args.Parameters).Forget();
        }

        /// <summary>
        /// The progress dialog is shown at once and stored in _loadingIndicator. While it is
        /// tracked, the null check in the Initial/Loading branch keeps a second dialog from
        /// opening.
        /// </summary>
        private void OnViewCreated() {
            ShowLoadingIndicator(ProgressIndicatorDialog.ProgressKind.Communicating);

            _relatedItemAdapter = new RelatedItemAdapter(ViewLifecycleOwner);

            _viewHolder = new ViewHolder(this);

            // The Perform, plan guidance and retry buttons go through ClickAsViewAction with this
            // fragment. Perform and retry hand the work to the view model.
            _viewHolder.PerformButton.ClickAsViewAction(this, () => ViewModel.PerformOperationAsync());
            _viewHolder.PlanGuidanceButton.ClickAsViewAction(this, () => {
                ViewHelper.StartActivityIfAttached<PlanGuidanceActivity>(this, new PlanGuidanceActivity.Args());
            });
            _viewHolder.RetryButton.ClickAsViewAction(this, () => ViewModel.ReloadAsync());

            // If the hosting activity is not a StampShopDetailActivity, the selection is dropped.
            // Otherwise a new detail fragment keyed by the SKU and commodity ids of the related
            // item is pushed. The subscription ends with the view.
            _relatedItemAdapter.ItemSelected.SubscribeWeakWithLogging(x => {
                var navigationService = (Activity as StampShopDetailActivity)?.NavigationService;
                if (navigationService == null) {
                    return;
                }

                var itemViewModel = new StampShopDetailViewModel.BySKUId(x.StampSetCommoditySKUId, x.StampSetCommodityId);
                var fragment = new Args() { Parameters = itemViewModel }.CreateFragment();

                navigationService.PushFragment(fragment, true);
            }).AddTo(ViewCleanable);

            _relatedItemAdapter.Setup(_viewHolder.RelatedList);
            // Spacing of the Default08 dimension is applied along the horizontal axis, matching
            // the horizontal layout manager set in Setup.
            _viewHolder.RelatedList.AddItemDecoration(new SpacingItemDecoration(Orientation.Horizontal, _viewHolder.RelatedList.Context!.Resources!.GetDimensionPixelOffset(Resource.Dimension.Default08)));
        }

        /// <summary>
        /// SetupView reacts to three view model streams. Every subscription is added to
        /// SetupViewCleanable, which also clears the two serial disposables when the view setup is
        /// torn down.
        /// </summary>
        protected override void SetupView(StampShopDetailViewModel viewModel, View view) {
            Disposable.Create(() => {
                _itemListener.Disposable = null;
                _pendingShowNotificationDialog.Disposable = null;
            }).AddTo(SetupViewCleanable);

            viewModel.State.SubscribeWeakWithLogging(state => {
                switch (state) {
                    case StampShopDetailState.Initial:
                    case StampShopDetailState.Loading: {
                        // The dialog is shown only while the fragment is running. If it is not
                        // running, nothing is shown, and a later Loading or Purchasing state can
                        // show one because the field is still null.
                        if ((_loadingIndicator == null) && IsRunning.Value) {
                            ShowLoadingIndicator(ProgressIndicatorDialog.ProgressKind.Communicating);
                        }

                        // Both content and error area are Invisible rather than Gone, so they keep
                        // their layout space while loading.
                        _viewHolder.Content.Visibility = ViewStates.Invisible;
                        _viewHolder.ErrorArea.Visibility = ViewStates.Invisible;
                        break;
                    }
                    case StampShopDetailState.Loaded: {
                        // Disposed and nulled together so a later Loading or Purchasing
                        // state can show a fresh indicator.
                        _loadingIndicator?.Dispose();
                        _loadingIndicator = null;

                        _viewHolder.Content.Visibility = ViewStates.Visible;
                        _viewHolder.ErrorArea.Visibility = ViewStates.Invisible;
                        break;
                    }
                    // Offline dismisses the dialog like Loaded does, but swaps in the error area,
                    // whose retry button calls ReloadAsync.
                    case StampShopDetailState.Offline: {
                        _loadingIndicator?.Dispose();
                        _loadingIndicator = null;

                        _viewHolder.Content.Visibility = ViewStates.Invisible;
                        _viewHolder.ErrorArea.Visibility = ViewStates.Visible;
                        break;
                    }
                    // Visibility is left as it was, so the loaded content stays on screen behind
                    // the dialog. The dialog kind depends on the view model: Purchase when
                    // RequirePurchase is true, otherwise Communicating.
                    case StampShopDetailState.Purchasing: {
                        if ((_loadingIndicator == null) && IsRunning.Value) {
                            var progressKind = viewModel.RequirePurchase ? ProgressIndicatorDialog.ProgressKind.Purchase : ProgressIndicatorDialog.ProgressKind.Communicating;
                            ShowLoadingIndicator(progressKind);
                        }

                        break;
                    }
                    // Any state value without a case throws inside the subscription, so a new
                    // StampShopDetailState member needs a branch here.
                    default: {
                        throw new ArgumentOutOfRangeException(nameof(state), state, null);
                    }
                }
            }).AddTo(SetupViewCleanable);

            // Each notification message becomes an OK-only dialog shown when the fragment is
            // running. The pending show is held in _pendingShowNotificationDialog.
            viewModel.Notification.SubscribeWeakWithLogging(x => NotificationDialog.Create(x).ShowOnRunningAsync(this, _pendingShowNotificationDialog).Forget()).AddTo(SetupViewCleanable);

            // Null items are filtered out. Each non-null item rewrites every content view, so the
            // lists and grids are cleared before being refilled.
            viewModel.Item.WhereNotNull().SubscribeWeakWithLogging(item => {
                _viewHolder.Name.Text = item.Name;

                {
                    // The description is rendered as HTML with clickable links, and the movement
                    // method rewrites supported app URLs.
                    _viewHolder.Description.TextFormatted = AndroidContextExtensions.CreateHtmlText(Context, item.Description);
                    _viewHolder.Description.LinksClickable = true;
                    _viewHolder.Description.MovementMethod = AndroidWidgetTextViewExtensions.CreateLinkMovementMethodWithReplaceGarvivikUrlsSupports();
                }

                _viewHolder.Price.Text = item.Price;
                // Price and validity are shown only when both selling dates exist; the shop detail
                // carries none (DurationDays only), so both views are hidden and the validity text
                // cleared.
                var canShowPrice = false;
                _viewHolder.ValidThrough.Text = null;

                _viewHolder.ValidThrough.Visibility = ViewHelper.ToViewState(canShowPrice);
                _viewHolder.Price.Visibility = ViewHelper.ToViewState(canShowPrice);

                // The old link views are removed first, so a second item emission does not append
                // duplicates.
                _viewHolder.ExternalLinkList.RemoveAllViews();
                foreach (var externalLink in item.ExternalLinks) {
                    var externalLinkView = new ShopExternalLink(Context);
                    // Each link view gets an open event built from "stamp", the stamp set id and
                    // the link URL, with this fragment passed twice to Update.
                    externalLinkView.Update(externalLink, new ShopExternalLinkOpened("stamp", StampSetId.UnsafeGetValue(item.StampSetId), externalLink.LinkUrl), this, this);

                    externalLinkView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent) {
                        BottomMargin = Resources!.GetDimensionPixelOffset(Resource.Dimension.Default02),
                    };

                    _viewHolder.ExternalLinkList.AddView(externalLinkView);
                }

                _viewHolder.StampImageGrid.RemoveAllViews();

                // One token source per item emission is shared by the stamp, thumbnail and usage
                // image loads. It is cancelled when SetupViewCleanable is disposed, and results
                // that arrive after that are discarded.
                var cts = new CancellationTokenSource();
                Disposable.Create(() => cts.Cancel()).AddTo(SetupViewCleanable);

                // One square image view of the Default05 size is added to the grid per contained
                // stamp. The image view is added right away and gets its bitmap later, when its
                // load finishes.
                foreach (var id in item.StampsContained) {
                    var imageView = new ImageView(Context) {
                        LayoutParameters = new GridLayout.LayoutParams {
                            Width = Resources!.GetDimensionPixelOffset(Resource.Dimension.Default05),
                            Height = Resources!.GetDimensionPixelOffset(Resource.Dimension.Default05),

                            LeftMargin = Resources.GetDimensionPixelOffset(Resource.Dimension.Default01),
                            TopMargin = Resources.GetDimensionPixelOffset(Resource.Dimension.Default02),
                            RightMargin = Resources.GetDimensionPixelOffset(Resource.Dimension.Default01),
                            BottomMargin = Resources.GetDimensionPixelOffset(Resource.Dimension.Default01),
                        },
                    };

                    // The stamp file is resolved and decoded off the main thread. Cancellation is
                    // checked only after returning to the main thread, so a load that finishes
                    // after teardown never touches the view.
                    async Task loadStampImageAsync(StampId stampId) {
                        var image = await Task.Run(async () => {
                            var path = await item.GetStampImageFileAsync(stampId);
                            return await path.LoadBitmapAsync();
                        });

                        await UIDispatcher.OnMainThread();

                        if (cts.IsCancellationRequested) {
                            return;
                        }

                        imageView.SetImageBitmap(image);
                    }

                    loadStampImageAsync(id).Forget();

                    _viewHolder.StampImageGrid.AddView(imageView);
                }

                _viewHolder.Copyright.Text = item.Copyright;
                _viewHolder.Copyright.LinksClickable = true;
                _viewHolder.Copyright.MovementMethod = AndroidWidgetTextViewExtensions.CreateLinkMovementMethodWithReplaceGarvivikUrlsSupports();

                // With zero related items, the whole related area is hidden, but the adapter still
                // receives the empty array.
                _viewHolder.RelatedArea.Visibility = ViewHelper.ToViewState(item.RelatedItems.Length > 0);
                _relatedItemAdapter.UpdateItems(item.RelatedItems.ToArray());

                // Re-evaluated whenever either status stream changes. Order matters: unavailable
                // wins over everything, free items ignore purchase state, then purchased, and only
                // an unpurchased paid item reaches the purchase button and the plan and notice
                // areas.
                Observable.CombineLatest(item.ItemStatus, item.Status, (clientStatus, status) => (clientStatus, status)).SubscribeWeakWithLogging(tuple => {
                    var (clientStatus, status) = tuple;

                    // An unavailable set blocks the button with the distributed label and returns
                    // early, before the plan guidance button and notice are hidden below.
                    if (status == StampSetStatus.NotAvailable) {
                        UpdatePerformButtonBlock(GetString(Resource.String.shop_detail__distributed));
                        return;
                    }

                    // Acquisition comes from the server-side status being Activated. Being stamped
                    // comes from the Downloaded flag in the client status.
                    var isAlreadyAcquired = status == StampSetStatus.Activated;
                    var isStamped = clientStatus.HasFlag(ShopItemClientStatus.Downloaded);

                    // The plan button and notice are hidden first, so that only the unpurchased
                    // paid branch at the end can show them again.
                    _viewHolder.PlanGuidanceButton.Visibility = ViewStates.Gone;
                    _viewHolder.Notification.Visibility = ViewStates.Gone;

                    if (item.IsFreeItem) {
                        if (isStamped) {
                            UpdatePerformButtonBlock(GetString(Resource.String.shop_detail__already_stamped_free));
                            return;
                        }

                        UpdatePerformButtonAvailable(GetString(Resource.String.shop_detail__stamp_free));
                        return;
                    }

                    if (isAlreadyAcquired) {
                        if (isStamped) {
                            UpdatePerformButtonBlock(GetString(Resource.String.shop_detail__already_stamped));
                            return;
                        }

                        UpdatePerformButtonAvailable(GetString(Resource.String.shop_detail__stamp));
                        return;
                    }

                    // A paid item that is not yet acquired gets the enabled purchase style. The
                    // plan appeal and notice are shown only when their text is non-empty.
                    UpdatePerformButtonPaid(GetString(Resource.String.shop_detail__purchase));

                    if (!string.IsNullOrEmpty(item.PlanAppealDescription)) {
                        _viewHolder.PlanGuidanceButton.Visibility = ViewStates.Visible;
                        _viewHolder.PlanGuidanceButton.Text = item.PlanAppealDescription;
                    }

                    if (!string.IsNullOrEmpty(item.Notification)) {
                        _viewHolder.Notification.Visibility = ViewStates.Visible;
                        _viewHolder.Notification.Text = item.Notification;
                    }
                }).AddTo(SetupViewCleanable);

                // The thumbnail and usage image use the same cancellation token as the stamp
                // images, so all pending loads for one item stop together.
                LoadAsync(async () => {
                    var path = await item.GetThumbnailImageFileAsync();
                    return await path.LoadBitmapAsync();
                }, x => _viewHolder.Thumbnail.SetImageBitmap(x), cts.Token).Forget();

                LoadAsync(async () => {
                    var path = await item.GetUsageImageFileAsync();
                    return await path.LoadBitmapAsync();
                }, SetUsageView, cts.Token).Forget();

            }).AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// LoadAsync runs loadAction on the thread pool and then resumes on the main thread. It
        /// applies the value only if the token was not cancelled in the meantime. The token passed
        /// to Task.Run only affects whether the work starts, not an in-flight load.
        /// </summary>
        private static async Task LoadAsync<T>(Func<Task<T>> loadAction, Action<T> setAction, CancellationToken token) {
            var value = await Task.Run(loadAction, token);
            await UIDispatcher.OnMainThread();

            if (token.IsCancellationRequested) {
                return;
            }

            setAction(value);
        }

        /// <summary>
        /// The previous handle is overwritten without being disposed. The state handler calls this
        /// only when _loadingIndicator is null.
        /// </summary>
        private void ShowLoadingIndicator(ProgressIndicatorDialog.ProgressKind kind) {
            _loadingIndicator = ProgressIndicatorDialog.Create(kind).Show(this);
        }

        /// <summary>
        /// The blocked style uses the CloudRaw tint and disables the button. The three Update
        /// methods differ only in tint colour and enabled flag.
        /// </summary>
        private void UpdatePerformButtonBlock(string title) {
            _viewHolder.PerformButton.BackgroundTintList = Context!.GetColorStateListOrTransparent(Resource.Color.CloudRaw);
            _viewHolder.PerformButton.Text = title;
            _viewHolder.PerformButton.Enabled = false;
        }

        private void UpdatePerformButtonAvailable(string title) {
            _viewHolder.PerformButton.BackgroundTintList = Context!.GetColorStateListOrTransparent(Resource.Color.BrandMain);
            _viewHolder.PerformButton.Text = title;
            _viewHolder.PerformButton.Enabled = true;
        }

        /// <summary>
        /// The paid style is enabled like the available style but uses the TOPICSCALL tint, so a
        /// purchase looks different from a free or owned stamp action.
        /// </summary>
        private void UpdatePerformButtonPaid(string title) {
            _viewHolder.PerformButton.BackgroundTintList = Context!.GetColorStateListOrTransparent(Resource.Color.TOPICSCALL);
            _viewHolder.PerformButton.Text = title;
            _viewHolder.PerformButton.Enabled = true;
        }

        /// <summary>
        /// A null bitmap hides the usage image instead of leaving an empty frame.
        /// </summary>
        private void SetUsageView(Bitmap image) {
            _viewHolder.UsageImage.Visibility = (image != null).ToViewState();
            _viewHolder.UsageImage.SetImageBitmap(image);
        }

        /// <summary>
        /// All views are looked up once from fragment.View, so the holder can only be constructed
        /// after the view exists, as in OnViewCreated.
        /// </summary>
        private class ViewHolder {
            public View Content { get; }
            public View ErrorArea { get; }
            public Button PerformButton { get; }
            public Button PlanGuidanceButton { get; }
            public TextView Notification { get; }
            public TextView Description { get; }
            public GridLayout StampImageGrid { get; }
            public TextView Copyright { get; }
            public ImageView UsageImage { get; }
            public View RelatedArea { get; }
            public RecyclerView RelatedList { get; }
            public ImageView Thumbnail { get; }
            public TextView Name { get; }
            public TextView ValidThrough { get; }
            public TextView Price { get; }
            public Button RetryButton { get; }
            public LinearLayout ExternalLinkList { get; }

            public ViewHolder(StampShopDetailFragment fragment) {
                Content = fragment.View.FindById<View>(Resource.Id.content);
                ErrorArea = fragment.View.FindById<View>(Resource.Id.errorArea);
                PerformButton = fragment.View.FindById<Button>(Resource.Id.performButton);
                PlanGuidanceButton = fragment.View.FindById<Button>(Resource.Id.planGuidanceButton);
                Notification = fragment.View.FindById<TextView>(Resource.Id.notification);
                Description = fragment.View.FindById<TextView>(Resource.Id.description);
                StampImageGrid = fragment.View.FindById<GridLayout>(Resource.Id.stampImageGrid);
                Copyright = fragment.View.FindById<TextView>(Resource.Id.copyright);
                UsageImage = fragment.View.FindById<ImageView>(Resource.Id.usageImage);
                RelatedArea = fragment.View.FindById<View>(Resource.Id.relatedArea);
                RelatedList = fragment.View.FindById<RecyclerView>(Resource.Id.relatedList);
                Thumbnail = fragment.View.FindById<ImageView>(Resource.Id.thumbnail);
                Name = fragment.View.FindById<TextView>(Resource.Id.name);
                ValidThrough = fragment.View.FindById<TextView>(Resource.Id.validThrough);
                Price = fragment.View.FindById<TextView>(Resource.Id.price);
                RetryButton = fragment.View.FindById<Button>(Resource.Id.retryButton);
                ExternalLinkList = fragment.View.FindById<LinearLayout>(Resource.Id.externalLinkList);
            }
        }

        /// <summary>
        /// The dialog has no title, shows the message with an OK button, and takes its OK label
        /// from the application context, not the fragment.
        /// </summary>
        [PublicAPI]
        public class NotificationDialog : OkOnlyDialog {
            public static NotificationDialog Create(string message) {
                return Create<NotificationDialog, AnonymousResult>(null, message, Android.App.Application.Context.GetString(Resource.String.common__ok), true);
            }
        }

        /// <summary>
        /// Binds related items into a horizontal list. It reports taps through ItemSelected and
        /// tracks one serial disposable per view holder, keyed by its native handle, to cancel
        /// stale image loads.
        /// </summary>
        private class RelatedItemAdapter : CleanableRecyclerViewAdapter {
            public IReadOnlyList<StampShopRelatedItem> Items { get; private set; } = Array.Empty<StampShopRelatedItem>();
            public IObservable<StampShopRelatedItem> ItemSelected => _itemSelected;
            public override int ItemCount => Items.Count;

            private readonly Dictionary<nint, SerialDisposable> _listeners = new Dictionary<nint, SerialDisposable>();
            private readonly Subject<StampShopRelatedItem> _itemSelected = new Subject<StampShopRelatedItem>();

            public RelatedItemAdapter(ILifecycleOwner owner) : base(owner) {
            }

            public void Setup(RecyclerView recyclerView) {
                recyclerView.SetAdapter(this);
                recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context, LinearLayoutManager.Horizontal, false));
            }

            /// <summary>
            /// The list is replaced as a whole and a full refresh is requested, with no item-level
            /// diffing.
            /// </summary>
            public void UpdateItems(IReadOnlyList<StampShopRelatedItem> items) {
                Items = items;

                NotifyDataSetChanged();
            }

            /// <summary>
            /// Assigning a new disposable to the holder's SerialDisposable disposes the previous
            /// one, which cancels the earlier load. When a recycled holder is rebound to another
            /// position, the old image therefore never overwrites the new one.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) {
                var item = Items[position];

                holder.ItemView.FindById<TextView>(Resource.Id.relatedItemName).Text = item.Name;

                var disposable = _listeners.GetOrAdd(holder.Handle, _ => new SerialDisposable());
                var cts = new CancellationTokenSource();
                disposable.Disposable = Disposable.Create(() => cts.Cancel());

                async Task load()
                {
                    var image = await Task.Run(async () => {
                        var filePath = await item.GetImageFileAsync();
                        return await filePath.LoadBitmapAsync();
                    });

                    // Cancellation is checked both before and after returning to the main thread,
                    // because the holder can be rebound during either wait.
                    if (cts.IsCancellationRequested) {
                        return;
                    }

                    await UIDispatcher.OnMainThread();

                    if (cts.IsCancellationRequested) {
                        return;
                    }

                    holder.ItemView.FindById<ImageView>(Resource.Id.relatedItemImage).SetImageBitmap(image);
                }

                load().Forget();
            }

            /// <summary>
            /// The click handler reads the adapter position at click time, not at bind time. Taps
            /// during a layout change, when the position is NoPosition, are ignored.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) {
                var viewHolder = new RecyclerViewViewHolder(this, parent, Resource.Layout.StampShopDetailFragment__relatedListItem);

                viewHolder.ItemView.Click += (_, _) => {
                    var position = viewHolder.AdapterPosition;
                    if (position != RecyclerView.NoPosition) {
                        _itemSelected.OnNext(Items[position]);
                    }
                };

                return viewHolder;
            }

            /// <summary>
            /// Every holder's serial disposable is disposed, cancelling any image loads still
            /// pending, before the map is emptied.
            /// </summary>
            public override void Cleanup() {
                base.Cleanup();

                foreach (var x in _listeners.Values) {
                    x.Dispose();
                }

                _listeners.Clear();
            }
        }
    }
}
