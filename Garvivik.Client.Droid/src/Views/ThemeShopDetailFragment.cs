/*
 * Shows the detail screen for one theme in the shop and lets the user purchase or apply it. The
 * view model's State stream switches between a progress dialog, the content area and an error
 * area. Its Item stream fills the text fields and thumbnail. For each item it also combines
 * ItemStatus with ThemeStatus to label, tint and enable the single perform button. In a free
 * campaign, pressing the button shows a confirm dialog, and that dialog's result runs the
 * operation and then shows an applied dialog, which finishes the activity with an Ok result.
 * Selecting a related item pushes a new instance of this fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Shared;
using MessagePack;
using Mio;
using Mio.Destructive;
using Nito.AsyncEx;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// The constructor subscribes OnViewCreated, which creates the adapters, the view holder and
    /// the click handlers once per view. SetupView binds the view model streams, and its bindings
    /// are released through SetupViewCleanable.
    /// </summary>
    public class ThemeShopDetailFragment: ViewModelFragmentBase<ThemeShopDetailFragment.Args, ThemeShopDetailViewModel>
    {
        #region Subclasses

        /// <summary>
        /// The Key indices fix each member's position in the MessagePack payload, so renumbering
        /// them changes how existing serialized arguments are read back.
        /// </summary>
        [MessagePackObject]
        public class Args: FragmentArgs<ThemeShopDetailFragment>
        {
            [Key(0)]
            public ThemeShopDetailViewModel.IParameters Parameters { get; set; }
            
            /// <summary>
            /// This stays false when it is left unset, as in the Args built for related-item
            /// navigation in OnViewCreated.
            /// </summary>
            [Key(1)]
            public bool IsFreeCampaign { get; set; }
        }
        
        /// <summary>
        /// Every view is looked up once through fragment.View, so this can only be built after the
        /// fragment's view exists, which is why OnViewCreated constructs it.
        /// </summary>
        private class ViewHolder
        {
            public View Content { get; }
            public View ErrorArea { get; }
            public Button PerformButton { get; }
            public Button PlanGuidanceButton { get; }
            public TextView Notification { get; }
            public TextView Description { get; }
            public RecyclerView UsageList { get; }
            public TextView Copyright { get; }
            public View RelatedArea { get; }
            public RecyclerView RelatedList { get; }
            public ImageView Thumbnail { get; }
            public TextView Name { get; }
            public TextView ValidThrough { get; }
            public TextView Price { get; }
            public Button RetryButton { get; }
            public LinearLayout ExternalLinkList { get; }

            public ViewHolder(ThemeShopDetailFragment fragment)
            {
                Content = fragment.View.FindById<View>(Resource.Id.content);
                ErrorArea = fragment.View.FindById<View>(Resource.Id.error_area);
                PerformButton = fragment.View.FindById<Button>(Resource.Id.perform_button);
                PlanGuidanceButton = fragment.View.FindById<Button>(Resource.Id.plan_guidance_button);
                Notification = fragment.View.FindById<TextView>(Resource.Id.notification);
                Description = fragment.View.FindById<TextView>(Resource.Id.description);
                UsageList = fragment.View.FindById<RecyclerView>(Resource.Id.usage_list);
                Copyright = fragment.View.FindById<TextView>(Resource.Id.copyright);
                RelatedArea = fragment.View.FindById<View>(Resource.Id.related_area);
                RelatedList = fragment.View.FindById<RecyclerView>(Resource.Id.related_list);
                Thumbnail = fragment.View.FindById<ImageView>(Resource.Id.thumbnail);
                Name = fragment.View.FindById<TextView>(Resource.Id.name);
                ValidThrough = fragment.View.FindById<TextView>(Resource.Id.valid_through);
                Price = fragment.View.FindById<TextView>(Resource.Id.price);
                RetryButton = fragment.View.FindById<Button>(Resource.Id.retry_button);
                ExternalLinkList = fragment.View.FindById<LinearLayout>(Resource.Id.external_link_list);
            }
        }

        public class NotificationDialog: OkOnlyDialog
        {
            /// <summary>
            /// The separate Result types of this dialog and AppliedDialog keep their results apart.
            /// Only AppliedDialog.Result reaches the constructor's handler that finishes the
            /// activity, so dismissing a notification never does.
            /// </summary>
            public static NotificationDialog Create(string message)
            {
                return OkOnlyDialog.Create<NotificationDialog, Result>(
                    title: null,
                    message: message,
                    positiveButtonTitle: Application.Context.GetString(Resource.String.common_ok_label),
                    cancelable: true);
            }

            public class Result: OkOnlyDialog<Unit>.AnonymousResult
            {
            }
        }

        public class ConfirmDialog: OkCancelDialog
        {
            /// <summary>
            /// The confirm text is the resource string formatted with the item's name. The dialog
            /// reports through OkCancelDialog's anonymous result, which the constructor's handler
            /// turns into the purchase or apply operation.
            /// </summary>
            public static ConfirmDialog Create(ThemeShopItemDetailBase item)
            {
                return OkCancelDialog.Create<ConfirmDialog>(
                    message: string.Format(Application.Context.GetString(Resource.String.miscellaneous_purchase_confirm_content), item.Name),
                    positiveButtonTitle: Application.Context.GetString(Resource.String.miscellaneous_purchase_confirm_ok),
                    negativeButtonTitle: Application.Context.GetString(Resource.String.miscellaneous_purchase_confirm_cancel),
                    title: null);
            }
        }
        
        public class AppliedDialog: OkOnlyDialog
        {
            public static AppliedDialog Create(string message)
            {
                return OkOnlyDialog.Create<AppliedDialog, Result>(
                    title: null,
                    message: message,
                    positiveButtonTitle: Application.Context.GetString(Resource.String.common_ok_label),
                    cancelable: true);
            }
            
            public class Result: OkOnlyDialog<Unit>.AnonymousResult
            {
            }
        }
        
        /// <summary>
        /// Lays out usage images in a horizontal strip and publishes the file path of a tapped
        /// image through ItemSelected.
        /// </summary>
        private class UsageImageAdapter: CleanableRecyclerViewAdapter
        {
            public IObservable<FilePath> ItemSelected => _itemSelected;

            public override int ItemCount => Items.Count;

            public IReadOnlyList<FilePath> Items { get; private set; } = Array.Empty<FilePath>();

            private readonly Subject<FilePath> _itemSelected = new Subject<FilePath>();

            public UsageImageAdapter(ILifecycleOwner owner): base(owner)
            {
            }

            public void Setup(RecyclerView recyclerView)
            {
                recyclerView.SetAdapter(this);
                recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context, (int)Orientation.Horizontal, false));
            }

            /// <summary>
            /// Items keeps the list reference that was passed in. ItemCount, binding and click
            /// lookups all index that list, and NotifyDataSetChanged redraws every row.
            /// </summary>
            public void UpdateItems(IReadOnlyList<FilePath> items)
            {
                Items = items;
                NotifyDataSetChanged();
            }

            /// <summary>
            /// The bitmap load is awaited synchronously inside binding, so the image is already set
            /// when binding returns.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var imagePath =
                    Items[position];

                ((RecyclerViewViewHolder<ImageView>) holder).ItemView.SetImageBitmap(imagePath.LoadBitmapAsync(true).GetAwaiter().GetResult());
            }

            /// <summary>
            /// Holders are built in code rather than inflated. The height is fixed by the
            /// usage_image_height dimension, the width wraps, and adjust-view-bounds lets the width
            /// follow the bitmap's aspect ratio.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var context = parent.Context;
                var imageView = new ImageView(context)
                {
                    LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, context.Resources.GetDimensionPixelOffset(Resource.Dimension.usage_image_height)),
                };
                imageView.SetAdjustViewBounds(true);
                var viewHolder = RecyclerViewViewHolder.FromView<ImageView>(this, imageView);
                viewHolder.ItemView.Click += delegate
                {
                    // The position is read at click time because a recycled holder can show a
                    // different row than the one it was created for. NoPosition, which can occur
                    // while the holder is being removed, is ignored.
                    var position = viewHolder.AdapterPosition;
                    if (position != RecyclerView.NoPosition) _itemSelected.OnNext(Items[position]);
                };
                return viewHolder;
            }
        }
        
        /// <summary>
        /// Shows related items in a horizontal strip with their names and asynchronously loaded
        /// icons, and publishes taps through ItemSelected. Each holder has one cancellable slot, so
        /// a stale icon load cannot overwrite a rebound row.
        /// </summary>
        private class RelatedItemAdapter: CleanableRecyclerViewAdapter
        {
            public IObservable<ThemeShopRelatedItem> ItemSelected => _itemSelected;

            public override int ItemCount => Items.Count;

            public IReadOnlyList<ThemeShopRelatedItem> Items { get; private set; } = Array.Empty<ThemeShopRelatedItem>();
            
            /// <summary>
            /// There is one SerialDisposable per holder, keyed by the holder's native handle.
            /// Assigning a new Disposable to the slot disposes the previous one, which cancels that
            /// bind's token.
            /// </summary>
            private readonly Dictionary<IntPtr, SerialDisposable> _listeners = new Dictionary<IntPtr, SerialDisposable>();
            private readonly Subject<ThemeShopRelatedItem> _itemSelected = new Subject<ThemeShopRelatedItem>();

            public RelatedItemAdapter(ILifecycleOwner owner): base(owner)
            {
            }

            public void Setup(RecyclerView recyclerView)
            {
                recyclerView.SetAdapter(this);
                recyclerView.SetLayoutManager(new LinearLayoutManager(recyclerView.Context, (int)Orientation.Horizontal, false));
            }

            public void UpdateItems(IReadOnlyList<ThemeShopRelatedItem> items)
            {
                Items = items;
                NotifyDataSetChanged();
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var item =
                    Items[position];

                holder.ItemView.FindById<TextView>(Resource.Id.related_item_name).Text = item.Name;

                // When a recycled holder is rebound, its existing slot is reused and the previous
                // load is cancelled. For example, a holder bound to item 3 and then to item 9
                // cancels item 3's token, so item 3's icon is discarded when it finishes loading.
                var listener =
                    _listeners.GetOrAdd(holder.Handle, _ => new SerialDisposable());
                var cts =
                    new CancellationTokenSource();

                listener.Disposable = Disposable.Create(() =>
                {
                    cts.Cancel();
                });

                // The load runs fire-and-forget, so binding returns immediately and the icon
                // appears later.
                LoadImageAsync().Forget();

                async Task LoadImageAsync()
                {
                    // The file lookup and decode run on the thread pool without the token, so
                    // cancellation is only observed after they finish.
                    var image =
                        await Task.Run(async () =>
                        {
                            return await (await item.GetImageFileAsync()).LoadBitmapAsync(true);
                        });

                    // Cancellation is checked both before and after the switch to the main thread,
                    // because a rebind or Cleanup can happen while the continuation waits.
                    if (cts.IsCancellationRequested)
                    {
                        return;
                    }

                    await UIDispatcher.OnMainThread();

                    if (cts.IsCancellationRequested)
                    {
                        return;
                    }

                    holder.ItemView.FindById<ImageView>(Resource.Id.icon).SetImageBitmap(image);
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewHolder =
                    new RecyclerViewViewHolder(this, parent, Resource.Layout.common_theme_shop_item_small);
                viewHolder.ItemView.Click += delegate
                {
                    var position = viewHolder.AdapterPosition;
                    if (position != RecyclerView.NoPosition) _itemSelected.OnNext(Items[position]);
                };

                return viewHolder;
            }

            /// <summary>
            /// Disposing every holder's slot cancels all pending icon loads. Clearing the map keeps
            /// handles from the previous view out of later binds.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();

                foreach (var container in _listeners.Values)
                {
                    container.Dispose();
                }
                _listeners.Clear();
            }
        }
        #endregion
        
        protected override int LayoutResource => Resource.Layout.fragment_theme_shop_detail;
        
        protected override bool RequireApplicationStarted => true;
        
        /// <summary>
        /// Resuming does not request a reload; in this class a reload only comes from the retry
        /// button.
        /// </summary>
        protected override bool RequireReloadOnResumed => false;

        /// <summary>
        /// Interaction stays blocked until the first load settles, either failed or loaded;
        /// Initial, Loading and Purchasing do not release it.
        /// </summary>
        protected override IObservable<Unit> BlockInteractionUntilObservable =>
            ViewModel
                .State
                .Where(x => x == ThemeShopDetailState.Offline || x == ThemeShopDetailState.Loaded)
                .Select(x => Unit.Default);

        /// <summary>
        /// This holds the status subscription and the thumbnail cancellation for the item currently
        /// shown. Assigning the next item's pair disposes the previous pair.
        /// </summary>
        private readonly SerialDisposable _itemListener =
            new SerialDisposable();
        /// <summary>
        /// This is passed to ShowOnRunningAsync for notification dialogs, so SetupView's cleanup
        /// can drop a dialog that is still waiting to show.
        /// </summary>
        private readonly SerialDisposable _pendingShowNotificationDialog =
            new SerialDisposable();

        private UsageImageAdapter _usageImageAdapter;
        private RelatedItemAdapter _relatedItemAdapter;
        /// <summary>
        /// A null value means no progress dialog is up. The State handler relies on this to avoid
        /// opening a second one.
        /// </summary>
        private IDisposable _loadingIndicator;
        private ViewHolder _viewHolder;
        
        /// <summary>
        /// The result handlers are registered here, once per fragment instance, rather than per
        /// view. The OnViewCreated subscription is tied to LifetimeCleanable instead of a
        /// view-scoped cleanable.
        /// </summary>
        public ThemeShopDetailFragment()
        {
            UrlHelper.RegisterCustomTabsResultAction(this);
            
            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    OnViewCreated();
                })
                .AddTo(LifetimeCleanable);

            // This slot belongs to the confirm handler and is cleared before each new operation,
            // so an applied dialog still pending from an earlier run is dropped.
            var pendingAppliedDialog =
                new SerialDisposable()
                    .AddTo(LifetimeCleanable);
            
            this.RegisterOnViewResult<OkCancelDialog<Unit>.AnonymousResult>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // Attachment is checked before and after the awaited operation, because the
                // fragment can detach while the operation is running.
                if (!this.IsAttached())
                {
                    return;
                }

                pendingAppliedDialog.Disposable = null;

                // Only a ShopItemPurchaseSuccessResult leads to the applied dialog; any other
                // result ends the handler here.
                if (await ViewModel.PerformOperationAsync() is ShopItemPurchaseSuccessResult)
                {
                    if (!this.IsAttached())
                    {
                        return;
                    }

                    var message =
                        Application.Context.GetString(Resource.String.consent_purchase_applied);

                    await AppliedDialog.Create(message).ShowOnRunningAsync(this, pendingAppliedDialog);
                }
            });
            // Confirming the applied dialog returns Ok with IsApplied set through the result
            // intent and closes the hosting activity.
            this.RegisterOnViewResult<AppliedDialog.Result>(_ =>
            {
                var result =
                    new ThemeShopDetailResult
                    {
                        Result = Android.App.Result.Ok,
                        IsApplied = true,
                    };
                RequireActivity().SetResult(result.Result, result.ToIntent());
                RequireActivity().Finish();
            });
        } 

        protected override ThemeShopDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new ThemeShopDetailViewModel(this);
        }

        /// <summary>
        /// Missing args throw ArgumentNullException. When the parameters carry a commodity id, an
        /// analytics event is named from it; for example, if UnsafeGetValue yields 42, the event is
        /// theme.commodity.42. Initialization then runs fire-and-forget, and its progress arrives
        /// through the State stream.
        /// </summary>
        protected override void InitializeViewModel(ThemeShopDetailViewModel viewModel, Args args)
        {
            if (args == null)
            {
                throw new ArgumentNullException();
            }

            if (args.Parameters.GetCommodityId() is {} commodityId)
            {
                GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new ShopItem($"theme.commodity.{ThemeCommodityId.UnsafeGetValue(commodityId)}"));
            }
            
            viewModel.InitializeAsync(args.Parameters, args.IsFreeCampaign).Forget();
        }

        private void OnViewCreated()
        {
            // The progress dialog is shown before any state arrives. Because it sets
            // _loadingIndicator, the null checks in the State handler keep a second dialog from
            // opening while this one is up.
            ShowLoadingIndicator(ProgressIndicatorDialog.ProgressKind.Communicating);

            _usageImageAdapter = new UsageImageAdapter(ViewLifecycleOwner);
            _relatedItemAdapter = new RelatedItemAdapter(ViewLifecycleOwner);
            _viewHolder = new ViewHolder(this);
            
            // In a free campaign the operation runs only after confirmation, in the constructor's
            // confirm-result handler. If the item has not loaded yet, the tap does nothing.
            // Otherwise the operation runs immediately, with no confirmation.
            _viewHolder.PerformButton.ClickAsViewAction(this, async () =>
            {
                if (TypedArguments.IsFreeCampaign)
                {
                    var item = ViewModel.Item.Value;
                    
                    if (item is null)
                    {
                        return;
                    }
                    
                    await ConfirmDialog.Create(item).ShowAsync(this);
                }
                else
                {
                    await ViewModel.PerformOperationAsync();
                }
            });
            _viewHolder.PlanGuidanceButton.ClickAsViewAction(this, () =>
            {
                this.StartActivityIfAttached<PlanGuidanceActivity>(new PlanGuidanceActivity.Args());
            });
            _viewHolder.RetryButton.ClickAsViewAction(this, () =>
            {
                return ViewModel.ReloadAsync();
            });
            // Every usage image is wrapped with a MIME type taken from its extension, then the
            // image viewer opens at the tapped image's index. The extension is lowercased before
            // the lookup, so usage.PNG resolves the same way as usage.png.
            _usageImageAdapter.ItemSelected
                .SubscribeWeakWithLogging(selected =>
                {
                    var images =
                        _usageImageAdapter.Items
                            .Select(path =>
                            {
                                var extension =
                                    MimeTypeMap.GetFileExtensionFromUrl(path.AsDestructive().FullName);
                                var mimeType =
                                    MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
                                return new PickedAttachmentFile(path, mimeType);
                            })
                            .ToArray();

                    this.StartActivityIfAttached<ImageDetailActivity>(new ImageDetailActivity.Args(images, images.IndexOf(selected.AsDestructive().FullName, (x, y) => x.FilePath == y), false));
                })
                .AddTo(ViewCleanable);
            // Setup attaches the adapter and a horizontal layout manager; the decoration adds
            // small spacing between images. Both are added once per view, here.
            _usageImageAdapter.Setup(_viewHolder.UsageList);
            _viewHolder.UsageList.AddItemDecoration(new SpacingItemDecoration(Orientation.Horizontal, _viewHolder.UsageList.Context.Resources.GetDimensionPixelOffset(Resource.Dimension.spacing_small)));
            // Navigation happens only when the host is a ThemeShopDetailActivity with a navigation
            // service. The pushed fragment is keyed by the related SKU and commodity ids, and its
            // IsFreeCampaign is left false.
            _relatedItemAdapter.ItemSelected
                .SubscribeWeakWithLogging(selected =>
                {
                    if ((Activity as ThemeShopDetailActivity)?.NavigationService is {} fragmentNavigationService)
                    {
                        var parameters =
                            new ThemeShopDetailViewModel.BySKUId(selected.ThemeCommoditySKUId, selected.ThemeCommodityId);

                        fragmentNavigationService.PushFragment(new Args { Parameters = parameters }.CreateFragment(), true);
                    }
                })
                .AddTo(ViewCleanable);
            _relatedItemAdapter.Setup(_viewHolder.RelatedList);
            // The related strip uses tiny spacing, whereas the usage strip uses small spacing.
            _viewHolder.RelatedList.AddItemDecoration(new SpacingItemDecoration(Orientation.Horizontal, _viewHolder.RelatedList.Context.Resources.GetDimensionPixelOffset(Resource.Dimension.spacing_tiny)));
        }

        /// <summary>
        /// When the setup is torn down, the cleanup releases the current item's status
        /// subscription, cancelling its thumbnail load, and drops any pending notification dialog.
        /// </summary>
        protected override void SetupView(ThemeShopDetailViewModel viewModel, View view)
        {
            Disposable.Create(() =>
                {
                    _itemListener.Disposable = null;
                    _pendingShowNotificationDialog.Disposable = null;
                })
                .AddTo(SetupViewCleanable);

            viewModel.State
                .SubscribeWeakWithLogging(state =>
                {
                    switch (state)
                    {
                        case ThemeShopDetailState.Initial:
                        case ThemeShopDetailState.Loading:
                            // A new dialog opens only when none is up and the fragment is running.
                            // The content and the error area are both hidden until loading
                            // settles.
                            if (_loadingIndicator == null && IsRunning.Value)
                            {
                                ShowLoadingIndicator(ProgressIndicatorDialog.ProgressKind.Communicating);
                            }
                            _viewHolder.Content.Visibility = ViewStates.Invisible;
                            _viewHolder.ErrorArea.Visibility = ViewStates.Invisible;
                            break;
                        case ThemeShopDetailState.Loaded:
                            // The indicator is disposed and nulled so a later Loading or Purchasing
                            // state can show a new one.
                            _loadingIndicator?.Dispose();
                            _loadingIndicator = null;
                            _viewHolder.Content.Visibility = ViewStates.Visible;
                            _viewHolder.ErrorArea.Visibility = ViewStates.Invisible;
                            break;
                        // Offline hides the content and shows the error area with its retry
                        // button.
                        case ThemeShopDetailState.Offline:
                            _loadingIndicator?.Dispose();
                            _loadingIndicator = null;
                            _viewHolder.Content.Visibility = ViewStates.Invisible;
                            _viewHolder.ErrorArea.Visibility = ViewStates.Visible;
                            break;
                        // Purchasing keeps the current content visible and only shows progress,
                        // labelled purchasing or applying by whether a purchase is required.
                        case ThemeShopDetailState.Purchasing:
                            if (_loadingIndicator == null && IsRunning.Value)
                            {
                                var progressKind = viewModel.RequirePurchase
                                    ? ProgressIndicatorDialog.ProgressKind.Purchase
                                    : ProgressIndicatorDialog.ProgressKind.Communicating;
                                ShowLoadingIndicator(progressKind);
                            }
                            break;
                        default:
                            // An unrecognized state value throws, rather than leaving the views in
                            // their previous state.
                            throw new ArgumentOutOfRangeException(nameof(state), state, null);
                    }
                })
                .AddTo(SetupViewCleanable);
            // Each message from the view model opens its own dialog once the fragment is running.
            viewModel.Notification
                .SubscribeWeakWithLogging(x =>
                {
                    NotificationDialog
                        .Create(x)
                        .ShowOnRunningAsync(this, _pendingShowNotificationDialog)
                        .Forget();
                })
                .AddTo(SetupViewCleanable);
            // Null items are filtered out, so the fields keep their previous values until a real
            // item arrives.
            viewModel.Item
                .WhereNotNull()
                .SubscribeWeakWithLogging(item =>
                {
                    _viewHolder.Name.Text = item.Name;
                    _viewHolder.Description.TextFormatted = AndroidContextExtensions.CreateHtmlText(Context, item.Description);
                    _viewHolder.Description.LinksClickable = true;
                    _viewHolder.Description.MovementMethod = AndroidWidgetTextViewExtensions.CreateLinkMovementMethodWithReplaceGarvivikUrlsSupports();
                    _viewHolder.Price.Text = item.Price;
                    // The theme detail carries no selling period, so there is no validity to show.
                    _viewHolder.ValidThrough.Text = null;
                    _viewHolder.ValidThrough.Visibility = ViewStates.Gone;
                    _viewHolder.Copyright.Text = item.Copyright;
                    _viewHolder.Copyright.LinksClickable = true;
                    _viewHolder.Copyright.MovementMethod = AndroidWidgetTextViewExtensions.CreateLinkMovementMethodWithReplaceGarvivikUrlsSupports();

                    // Each item gets its own token. Disposing _itemListener, whether for the next
                    // item or at cleanup, cancels it, so a replaced item's thumbnail is never set.
                    var cts =
                        new CancellationTokenSource();
                    // CombineLatest emits only after both streams have produced a value, then
                    // again whenever either changes. The result is observed on the main thread
                    // because it updates views.
                    var combinedAsObservable =
                        item.ItemStatus
                            .CombineLatest(item.ThemeStatus, (clientStatus, status) => (clientStatus, status));
                    
                    _itemListener.Disposable = StableCompositeDisposable.Create(
                        Disposable.Create(() =>
                        {
                            cts.Cancel();
                        }),
                        combinedAsObservable
                            .ObserveOnMainThread()
                            .Subscribe(tuple =>
                            {
                                var (clientStatus, status) = tuple;
                                
                                #region Update buttons and message in displayed information

                                // Unavailable themes get a disabled button here; the branches below
                                // then set the button again.
                                if (status == ThemeStatus.NotAvailable)
                                {
                                    SetDisabledPerformButton(GetString(Resource.String.miscellaneous_button_private));
                                }

                                // This is true only for Activated. In the non-free branch it
                                // separates the purchased path from the purchase path.
                                var currentVersionPurchases = status == ThemeStatus.Activated;

                                // Downloaded and Applied are flags and can both be set.
                                var paid = clientStatus.HasFlag(ShopItemClientStatus.Downloaded);
                                var obsolete = clientStatus.HasFlag(ShopItemClientStatus.Applied);
                                
                                // Both views are hidden on every status change and shown again
                                // only in the not-purchased branch. Without this, they would stay
                                // visible after a purchase.
                                _viewHolder.PlanGuidanceButton.Visibility = ViewStates.Gone;
                                _viewHolder.Notification.Visibility = ViewStates.Gone;
                                
                                // Example: a free item with Downloaded and Applied both set has
                                // paid and obsolete true and gets the disabled nothing label. With
                                // only Downloaded set, it gets the secondary apply button.
                                if (item.IsFreeItem)
                                {
                                    // フリーの時

                                    if (paid)
                                    {
                                        // 適用済
                                        
                                        if (obsolete)
                                        {
                                            // 概念的に無しとして扱う
                                            SetDisabledPerformButton(GetString(Resource.String.miscellaneous_button_nothing));
                                        }
                                        else
                                        {
                                            // 適用する
                                            SetSecondaryPerformButton(GetString(Resource.String.miscellaneous_button_apply));
                                        }
                                    }
                                    else
                                    {
                                        // 未適用
                                        
                                        if (TypedArguments.IsFreeCampaign)
                                        {
                                            // フリー対象キャンペーンからの遷移
                                            // 誘導から遷移した場合は未適用の時もあるので、適用させてもう1度最初から行う必要がある。。

                                            SetPrimaryPerformButton(GetString(Resource.String.miscellaneous_button_applying_free_campaign));
                                        }
                                        else
                                        {
                                            // たぶん起動しえないはず
                                            SetSecondaryPerformButton(GetString(Resource.String.miscellaneous_button_apply));
                                        }
                                    }
                                }
                                else
                                {
                                    // フリー対象キャンペーンからの遷移はあり得ない

                                    if (currentVersionPurchases)
                                    {
                                        // 購入済

                                        if (paid)
                                        {
                                            // 適用済
                                        
                                            if (obsolete)
                                            {
                                                // 概念的に無しとして扱う

                                                SetDisabledPerformButton(GetString(Resource.String.miscellaneous_button_nothing));
                                            }
                                            else
                                            {
                                                // 適用する

                                                SetSecondaryPerformButton(GetString(Resource.String.miscellaneous_button_apply));
                                            }
                                        }
                                        else
                                        {
                                            // 未適用

                                            // たぶん起動しえないはず
                                            SetSecondaryPerformButton(GetString(Resource.String.miscellaneous_button_apply));
                                        }
                                    }
                                    else
                                    {
                                        // 未購入

                                        SetPrimaryPerformButton(GetString(Resource.String.miscellaneous_button_purchase));

                                        // Null or empty texts leave the guidance button and the
                                        // notification hidden.
                                        if (!string.IsNullOrEmpty(item.PlanAppealDescription))
                                        {
                                            _viewHolder.PlanGuidanceButton.Visibility = ViewStates.Visible;
                                            _viewHolder.PlanGuidanceButton.Text = item.PlanAppealDescription;
                                        }

                                        if (!string.IsNullOrEmpty(item.Notification))
                                        {
                                            _viewHolder.Notification.Visibility = ViewStates.Visible;
                                            _viewHolder.Notification.Text = item.Notification;
                                        }
                                    }
                                }

                                #endregion
                            }));

                    // The thumbnail is fetched and decoded off the main thread and set only if the
                    // item is still current when loading completes.
                    LoadAsync(async () =>
                        {
                            var image =
                                await item.GetItemImageFileAsync();
                            return await image.LoadBitmapAsync(true);
                        },
                        image => _viewHolder.Thumbnail.SetImageBitmap(image),
                        cts.Token)
                        .Forget();
                })
                .AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// Runs loadAction on the thread pool and applies the result on the main thread. The token
        /// is passed to Task.Run, so a token that is already cancelled stops the work from
        /// starting. The second check, after the thread switch, drops results for an item that was
        /// replaced in the meantime. Any exception ends up in the returned task.
        /// </summary>
        private static async Task LoadAsync<T>(Func<Task<T>> loadAction, Action<T> setAction, CancellationToken token)
        {
            var value = await Task.Run(loadAction, token);

            await UIDispatcher.OnMainThread();

            if (token.IsCancellationRequested)
            {
                return;
            }

            setAction(value);
        }
        
        /// <summary>
        /// Stores the disposable returned by Show; disposing it closes the dialog, which the Loaded
        /// and Offline branches do.
        /// </summary>
        private void ShowLoadingIndicator(ProgressIndicatorDialog.ProgressKind kind)
        {
            _loadingIndicator = ProgressIndicatorDialog.Create(kind).Show(this);
        }

        /// <summary>
        /// The three button helpers differ only in their tint colour and in whether the button is
        /// enabled.
        /// </summary>
        private void SetDisabledPerformButton(string title)
        {
            _viewHolder.PerformButton.BackgroundTintList = Context.GetColorStateListOrTransparent(Resource.Color.perform_button_disabled);
            _viewHolder.PerformButton.Text = title;
            _viewHolder.PerformButton.Enabled = false;
        }

        private void SetSecondaryPerformButton(string title)
        {
            _viewHolder.PerformButton.BackgroundTintList = Context.GetColorStateListOrTransparent(Resource.Color.perform_button_secondary);
            _viewHolder.PerformButton.Text = title;
            _viewHolder.PerformButton.Enabled = true;
        }

        private void SetPrimaryPerformButton(string title)
        {
            _viewHolder.PerformButton.BackgroundTintList = Context.GetColorStateListOrTransparent(Resource.Color.perform_button_primary);
            _viewHolder.PerformButton.Text = title;
            _viewHolder.PerformButton.Enabled = true;
        }
    }
}
