/*
 * Shows a two-page stamp shop, a sales ranking and a release list, each a vertical list of stamps
 * with an optional advertisement row at the top. The activity builds a pager adapter whose pages
 * each own a list adapter, and it merges every row tap into one stream that opens a stamp detail
 * screen or runs the advertisement's action. The view model's state drives the loading dialog, the
 * tabs and the error area. Its new-item flag sets a badge on the release tab, while a list
 * decoration draws a badge over each new stamp's image. Analytics events are sent when a page
 * becomes primary and when an advertisement is tapped.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Media;
using Mio;
using AndroidApplication = Android.App.Application;
using AndroidColor = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_stamp_shop", ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class StampShopActivity : ViewModelActivityBase<StampShopActivity.Args, StampShopViewModel>
    {
        /// <summary>
        /// Carries no extra values; the activity needs no launch parameters beyond the base
        /// arguments.
        /// </summary>
        public new class Args : ActivityArgs<StampShopActivity>
        {
        }

        /// <summary>
        /// Runs the web-contents actions of tapped advertisements; it is created with this activity
        /// as its context.
        /// </summary>
        private readonly WebContentsActionHandler _handler;
        private StampShopAdapter? _stampShopAdapter;
        /// <summary>
        /// Handle of the open loading dialog, or null when none is shown; disposing it closes the
        /// dialog.
        /// </summary>
        private IDisposable? _loadingIndicator;
        /// <summary>
        /// Pager position of the release page, matching the page order in
        /// StampShopAdapter.GetItemViewType, where position 0 is sales and any other position is
        /// release.
        /// </summary>
        private const int _releaseTabIndex = 1;

        private TabLayout TabLayout => FindViewById<TabLayout>(Resource.Id.tab)!;
        private View ErrorArea => FindViewById<View>(Resource.Id.error_area)!;
        private Button RetryButton => FindViewById<Button>(Resource.Id.retry_button)!;

        protected override bool RequireApplicationStarted => true;
        protected override bool RequireReloadOnResumed => false;
        protected override int LayoutResource => Resource.Layout.view_stamp_shop;
        protected override ToolbarType ToolbarType => ToolbarType.Close;
        /// <summary>
        /// Emits once loading ends in either the Loaded or the Offline state, so interaction stays
        /// blocked while the state is Initial or Loading.
        /// </summary>
        protected override IObservable<Unit> BlockInteractionUntilObservable =>
            ViewModel.State
                .Where(x => x == StampShopState.Loaded || x == StampShopState.Offline)
                .Select(_ => Unit.Default);

        public override IThemeProvider GarvivikTheme => PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;

        public StampShopActivity()
        {
            // Created in the constructor because it is readonly and needs the activity instance.
            _handler = new WebContentsActionHandler(this);
            UrlHelper.RegisterCustomTabsResultAction(this);
        }

        protected override StampShopViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            new StampShopViewModel(lifecycle);

        protected override void InitializeViewModel(StampShopViewModel viewModel, Args args)
        {
            // Fire-and-forget: the result of loading reaches the screen only through the State
            // subscription in SetupView.
            viewModel.InitializeAsync().Forget();
        }

        protected override void OnViewCreated()
        {
            // Shown before any state arrives; the Initial/Loading branch in SetupView then sees a
            // non-null handle and does not open a second dialog.
            ShowLoadingIndicator();

            var viewPager = FindViewById<ViewPager>(Resource.Id.view_pager)!;
            var tabLayout = TabLayout;
            // The pager adapter gets the view lifecycle owner so its pages and subscriptions are
            // cleaned up with the view.
            _stampShopAdapter = new StampShopAdapter(ViewLifecycleOwner, ViewModel);
            viewPager.Adapter = _stampShopAdapter;
            // Tabs take their titles and count from the adapter, which gives two pages.
            tabLayout.SetupWithViewPager(viewPager);

            // The first selection event is dropped, so only later tab changes refresh the
            // advertisement and mark the release items as viewed.
            Observable.FromEventPattern<TabLayout.TabSelectedEventArgs>(
                h => tabLayout.TabSelected += h, h => tabLayout.TabSelected -= h)
                .Skip(1)
                .SubscribeWeakWithLogging(x =>
                {
                    ViewModel.RefreshAdvertisement().Forget();
                    // Switching to the release tab records that its items were seen, which feeds
                    // the view model's new-item state.
                    if (x.EventArgs.Tab.Position == _releaseTabIndex)
                        ViewModel.UpdateItemLastViewedAt().Forget();
                })
                .AddTo(LifetimeCleanable);

            // Taps from both pages arrive here through the pager adapter's merged stream; the
            // handler runs as a view action.
            _stampShopAdapter.ItemSelected.SubscribeAsViewAction(this, async item =>
            {
                switch (item)
                {
                    case AdvertisementSelect advertisement:
                        await OnBannerTappedAsync(advertisement.Advertisement);
                        break;
                    case StampSelect stamp:
                        // The last argument is passed as false for opening from the shop list.
                        var args = new StampShopDetailActivity.Args(
                            stamp.StampItem.SKUId,
                            stamp.StampItem.StampSetCommodityId,
                            false);
                        StartActivity(args.ToIntent(this));
                        break;
                }
            })
            .AddTo(LifetimeCleanable);

            // A retry reloads through the view model; the state stream then moves back through
            // Loading and shows the dialog again.
            RetryButton.ClickAsViewAction(this, () => ViewModel.ReloadAsync(), ExecutingViewState.KeepCurrent);
        }

        protected override void SetupView(StampShopViewModel viewModel)
        {
            // Each state sets the loading dialog, the tabs and the error area together, so only
            // one of the list or the error is visible at a time.
            viewModel.State.SubscribeWeakWithLogging(
                    state =>
                    {
                        switch (state)
                        {
                            // The dialog is reopened only when none is open and the activity is
                            // running, for example on a reload after an Offline state.
                            case StampShopState.Initial:
                            case StampShopState.Loading:
                                // 確信が持てた段階で非表示にして初めてロードが始まっていなかったら表示するようにしたいがためのこのif文
                                if (_loadingIndicator == null && IsRunning.Value)
                                    // Loading 中でも Complete, Error 時に Dispose されているため考慮外
                                    ShowLoadingIndicator();
                                TabLayout.Visibility = ViewStates.Invisible;
                                ErrorArea.Visibility = ViewStates.Invisible;
                                break;
                            // The dialog handle is cleared after disposing so a later Loading
                            // state can open a new one.
                            case StampShopState.Loaded:
                                _loadingIndicator?.Dispose();
                                _loadingIndicator = null;
                                TabLayout.Visibility = ViewStates.Visible;
                                ErrorArea.Visibility = ViewStates.Invisible;
                                // Refreshes the pager; its OnBindViewHolder forwards the refresh
                                // to the list adapter of each page it binds.
                                _stampShopAdapter?.NotifyDataSetChanged();
                                break;
                            // The tabs are hidden along with the list and the retry area is shown
                            // instead.
                            case StampShopState.Offline:
                                _loadingIndicator?.Dispose();
                                _loadingIndicator = null;
                                TabLayout.Visibility = ViewStates.Invisible;
                                ErrorArea.Visibility = ViewStates.Visible;
                                break;
                            // Any state not listed here is treated as a programming error.
                            default:
                                throw new ArgumentOutOfRangeException(nameof(state), state, null);
                        }
                    })
                .AddTo(SetupViewCleanable);

            // Re-evaluated each time the flag changes, setting or clearing the release tab's
            // badge.
            viewModel.HasNewItem
                .SubscribeWeakWithLogging(b =>
                {
                    UpdateNewItemIcon(b);
                })
                .AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// Draws the badge as the tab view's foreground, next to the tab's second child, rather
        /// than adding a view.
        /// </summary>
        private void UpdateNewItemIcon(bool hasNewItem)
        {
            var t = TabLayout.GetTabAt(_releaseTabIndex)!;
            if (hasNewItem)
            {
                var icon = GetDrawable(Resource.Drawable.ic_news_badge)!;
                // Nothing is drawn when the tab view has no second child.
                var iconPositionView = t.View.GetChildAt(1);
                if (iconPositionView is null)
                    return;
                // Raw pixel offsets: the badge sits 5 px right of the child's right edge and 8 px
                // above its top.
                const int marginStart = 5;
                const int marginTop = 8;
                // Insets place the icon at exactly its intrinsic size. Example: tab 200x48, child
                // Right 120 and Top 14, icon 16x16 give insets 125, 6, 59, 26, so the icon covers
                // x 125 to 141 and y 6 to 22.
                var foreground = new InsetDrawable(icon,
                    iconPositionView.Right + marginStart,
                    iconPositionView.Top - marginTop,
                    t.View.Width - iconPositionView.Right - icon.IntrinsicWidth - marginStart,
                    t.View.Height - iconPositionView.Top - icon.IntrinsicHeight + marginTop);
                t.View.Foreground = foreground;
            }
            else
            {
                // Clearing the foreground removes the badge when there are no new items.
                t.View.Foreground = null;
            }
        }

        /// <summary>
        /// Overwrites the stored handle, so callers check it for null first to avoid losing an open
        /// dialog.
        /// </summary>
        private void ShowLoadingIndicator()
        {
            _loadingIndicator = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                .Show(this);
        }

        /// <summary>
        /// Records a house-ad click and then performs the advertisement; a label given by the
        /// advertisement overrides the per-action default label.
        /// </summary>
        private async Task OnBannerTappedAsync(IStampShopAdvertisement advertisement)
        {
            switch (advertisement)
            {
                case StampShopWebContentsActionAdvertisement webContentsActionAdvertisement:
                    // Actions not matched below are not tracked but are still invoked after the
                    // switch.
                    switch (webContentsActionAdvertisement.Action)
                    {
                        case WebContentsAction.PlanGuidance _:
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new HouseAdClicked(webContentsActionAdvertisement.TrackEventAdType ?? "stamp_list_plan"));
                            break;
                        case WebContentsAction.StampShopDetail _:
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new HouseAdClicked(webContentsActionAdvertisement.TrackEventAdType ?? "stamp_list_stamp"));
                            break;
                        case WebContentsAction.ThemeShopDetail _:
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new HouseAdClicked(webContentsActionAdvertisement.TrackEventAdType ?? "stamp_list_theme"));
                            break;
                        case WebContentsAction.InAppWeb _:
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new HouseAdClicked(webContentsActionAdvertisement.TrackEventAdType ?? "stamp_list_in_app_web"));
                            break;
                    }
                    // Every web-contents advertisement runs its action through the shared handler
                    // whatever its action type.
                    await _handler.InvokeAsync(webContentsActionAdvertisement.Action);
                    break;
                case StampShopWebPageAdvertisement webPageAdvertisement:
                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new HouseAdClicked(webPageAdvertisement.TrackEventAdType ?? "stamp_list_web"));
                    // Web-page advertisements open their URI in a custom tab; any other
                    // advertisement type does nothing.
                    await UrlHelper.OpenUrlUsingCustomTabsAsync(webPageAdvertisement.Uri, this);
                    break;
            }
        }

        /// <summary>
        /// List adapter for one page, with rows of stamps preceded by one advertisement row when
        /// the view model says to show it.
        /// </summary>
        private class StampAdapter : CleanableRecyclerViewAdapter
        {
            private readonly StampShopViewModel _viewModel;
            /// <summary>
            /// Which page this list serves, and so which ordered item list it reads; separate from
            /// the nested ViewType, which is the row kind.
            /// </summary>
            private readonly StampShopAdapter.ViewType _listViewType;

            public enum ViewType
            {
                Stamp,
                Advertisement,
            }

            /// <summary>
            /// Read on every call, so the adapter always reflects the view model's current lists
            /// without holding a copy.
            /// </summary>
            private IReadOnlyList<StampShopItemBase> Stamps =>
                _listViewType == StampShopAdapter.ViewType.Sales ? _viewModel.SalesOrderedItems : _viewModel.ReleaseOrderedItems;

            /// <summary>
            /// Example: 5 stamps with an advertisement give 6 rows, with the advertisement at row
            /// 0.
            /// </summary>
            public override int ItemCount => Stamps.Count + (_viewModel.ShouldShowAdvertisement ? 1 : 0);
            public IObservable<IItemSelectResult> ItemSelected => _itemSelected;

            /// <summary>
            /// Row taps are pushed here and relayed by the pager adapter to the activity.
            /// </summary>
            private readonly Subject<IItemSelectResult> _itemSelected = new Subject<IItemSelectResult>();
            private readonly CompositeDisposable _disposables = new CompositeDisposable();

            public StampAdapter(ILifecycleOwner owner, StampShopViewModel viewModel, StampShopAdapter.ViewType viewType)
                : base(owner)
            {
                _viewModel = viewModel;
                // Any advertisement change redraws row 0; the subscription lives until Cleanup
                // disposes it.
                _viewModel.Advertisement
                    .SubscribeWeakWithLogging(_ =>
                    {
                        NotifyItemChanged(0);
                    })
                    .AddTo(_disposables);
                _listViewType = viewType;
            }

            /// <summary>
            /// Shifts the position past the advertisement row: with an advertisement, position 3
            /// reads Stamps[2].
            /// </summary>
            private StampShopItemBase GetItem(int position) =>
                Stamps[_viewModel.ShouldShowAdvertisement ? position - 1 : position];

            /// <summary>
            /// Used by the badge decoration to decide which rows get a new-item badge.
            /// </summary>
            public bool IsNewItem(int position)
            {
                // The advertisement row is never new.
                if (_viewModel.ShouldShowAdvertisement && position == 0)
                    return false;

                if (ItemCount < 1)
                    return false;

                return GetItem(position).IsNew;
            }

            /// <summary>
            /// The cast must match the row kind chosen by GetItemViewType for the same position.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                if (_viewModel.ShouldShowAdvertisement && position == 0)
                    ((AdvertisementItemHolder)holder).Bind(_viewModel.Advertisement.Value!);
                else
                    ((StampItemHolder)holder).Bind(GetItem(position));
            }

            /// <summary>
            /// Click handlers are attached once per holder and read the current data at click time,
            /// so they stay correct after the holder is rebound.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var t = (ViewType)viewType;
                switch (t)
                {
                    case ViewType.Advertisement:
                        var advertisementItemHolder = new AdvertisementItemHolder(this, parent);
                        // Sends the advertisement that is current when the row is tapped, not the
                        // one it was bound with.
                        advertisementItemHolder.ItemView.Click += (sender, e) =>
                            _itemSelected.OnNext(new AdvertisementSelect(_viewModel.Advertisement.Value!));
                        return advertisementItemHolder;
                    case ViewType.Stamp:
                    default:
                        var itemHolder = new StampItemHolder(this, parent);
                        itemHolder.ItemView.Click += (sender, e) =>
                        {
                            // AdapterPosition is negative when the holder has no valid position,
                            // for example during removal, so such taps are ignored.
                            if (itemHolder.AdapterPosition >= 0)
                                _itemSelected.OnNext(new StampSelect(
                                    GetItem(itemHolder.AdapterPosition)));
                        };
                        return itemHolder;
                }
            }

            /// <summary>
            /// Row 0 is the advertisement only while ShouldShowAdvertisement is true; every other
            /// row is a stamp.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                if (!_viewModel.ShouldShowAdvertisement)
                    return (int)ViewType.Stamp;
                return position == 0 ? (int)ViewType.Advertisement : (int)ViewType.Stamp;
            }

            /// <summary>
            /// Disposes the tap subject and the advertisement subscription together with the base
            /// cleanup.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();
                _itemSelected.Dispose();
                _disposables.Dispose();
            }

            /// <summary>
            /// Starts loading an image into the view in the background and returns a handle that
            /// stops the image from being applied.
            /// </summary>
            private static IDisposable LoadImage(ImageView imageView, Func<CancellationToken, Task<FilePath>> selector)
            {
                var cts = new CancellationTokenSource();
                async Task LoadImageAsync(CancellationToken cancellationToken)
                {
                    // The selector produces the file path; a path that does not exist leaves the
                    // view unchanged.
                    var imagePath = await selector(cancellationToken);
                    if (!imagePath.Exists()) return;
                    if (cancellationToken.IsCancellationRequested) return;

                    // Cancellation is checked before and after switching to the main thread so a
                    // rebound holder is not given a stale image.
                    await UIDispatcher.OnMainThread();
                    if (cancellationToken.IsCancellationRequested) return;
                    // The bitmap is set only if it loaded and the load was not canceled while
                    // decoding.
                    var bitmap = await imagePath.LoadBitmapAsync(true);
                    if (bitmap != null && !cancellationToken.IsCancellationRequested)
                        imageView.SetImageBitmap(bitmap);
                }
                LoadImageAsync(cts.Token).Forget();
                // Disposing the returned handle only cancels the token; an image already being
                // decoded still finishes but is not set once canceled.
                return Disposable.Create(() => cts.Cancel());
            }

            /// <summary>
            /// Advertisement row whose whole item view is a code-built image view.
            /// </summary>
            private class AdvertisementItemHolder : RecyclerViewViewHolder
            {
                /// <summary>
                /// Assigning a new load disposes the previous one, so a recycled holder cancels its
                /// old image before starting the next.
                /// </summary>
                private readonly SerialDisposable _imageLoader = new SerialDisposable();

                public AdvertisementItemHolder(
                    ILifecycleOwner owner,
                    ViewGroup parent)
                    : base(owner, GetImageView(parent.Context))
                {
                }

                /// <summary>
                /// Full width with height following the image, since adjusted bounds keep the
                /// image's aspect ratio; center-crop fills the width.
                /// </summary>
                private static ImageView GetImageView(Context context)
                {
                    var imageView = new ImageView(context)
                    {
                        LayoutParameters = new ViewGroup.LayoutParams(
                            ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.WrapContent),
                    };
                    imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                    imageView.SetAdjustViewBounds(true);
                    return imageView;
                }

                public void Bind(IStampShopAdvertisement advertisement)
                {
                    var itemView = (ImageView)ItemView;
                    // Each bind replaces the previous load through the serial disposable.
                    _imageLoader.Disposable = LoadImage(itemView, ct => advertisement.GetImageFileAsync());
                }
            }

            /// <summary>
            /// Stamp row inflated from the shop item layout; it shows a rank only on the sales
            /// page.
            /// </summary>
            private class StampItemHolder : RecyclerViewViewHolder
            {
                private readonly SerialDisposable _imageLoader = new SerialDisposable();

                public StampItemHolder(
                    ILifecycleOwner owner,
                    ViewGroup viewGroup)
                    : base(owner, viewGroup, Resource.Layout.view_stamp_shop_item)
                {
                }

                /// <summary>
                /// Views are looked up on every bind; text is set at once and the image arrives
                /// asynchronously.
                /// </summary>
                public void Bind(StampShopItemBase target)
                {
                    var rank = ItemView.FindById<TextView>(Resource.Id.rank)!;
                    var productImage = ItemView.FindById<ImageView>(Resource.Id.product_image)!;
                    var productName = ItemView.FindById<TextView>(Resource.Id.product_name)!;
                    var productPrice = ItemView.FindById<TextView>(Resource.Id.product_price)!;
                    var space = ItemView.FindById<Space>(Resource.Id.space)!;

                    productName.Text = target.Name;
                    productPrice.Text = target.Price;
                    _imageLoader.Disposable = LoadImage(productImage, ct => target.GetImageFileAsync());

                    switch (target)
                    {
                        // Sales rows show their rank and hide the spacer, and the release rows do
                        // the opposite.
                        case StampShopSalesOrderedItem salesOrderedItem:
                            rank.Visibility = ViewStates.Visible;
                            rank.Text = salesOrderedItem.SalesRank.ToString();
                            // Pickup ranks use the point red color; all other ranks are black.
                            rank.SetTextColor(salesOrderedItem.IsSalesRankPickup
                                ? new AndroidColor(rank.Context.GetColor(Resource.Color.colorPointRed))
                                : KnownColors.Black.ToAndroidColor());
                            space.Visibility = ViewStates.Gone;
                            break;
                        case StampShopReleaseOrderedItem _:
                            rank.Visibility = ViewStates.Gone;
                            space.Visibility = ViewStates.Visible;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a new-item badge over each visible new stamp, centered on the top-right corner of
        /// its product image.
        /// </summary>
        private class ItemDecoration : RecyclerView.ItemDecoration
        {
            private readonly StampAdapter _adapter;

            public ItemDecoration(StampAdapter adapter)
            {
                _adapter = adapter;
            }

            /// <summary>
            /// Runs after the rows are drawn, so the badge appears above the row content.
            /// </summary>
            public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
            {
                base.OnDrawOver(c, parent, state);

                // Offsets are half the icon's size so the icon is centered on the corner.
                var icon = parent.Context.GetDrawable(Resource.Drawable.ic_news_badge)!;
                var xOffset = icon.IntrinsicWidth / 2;
                var yOffset = icon.IntrinsicHeight / 2;
                foreach (var view in parent.EnumerateChildren())
                {
                    // Children being removed or not yet placed have a negative position and are
                    // skipped.
                    var position = parent.GetChildAdapterPosition(view);
                    if (position < 0)
                        continue;

                    // Rows without a product image, such as the advertisement row, get no badge.
                    if (_adapter.IsNewItem(position) && view.FindViewById<ImageView>(Resource.Id.product_image) is { } imageView)
                    {
                        // The image's Top is relative to the row, so the row's Top is added.
                        // Example: icon 20x20, image Right 100, row Top 300, image Top 8 give
                        // bounds 90, 298, 110, 318.
                        icon.SetBounds(
                            imageView.Right - xOffset,
                            view.Top + imageView.Top - yOffset,
                            imageView.Right + xOffset,
                            view.Top + imageView.Top + yOffset);

                        icon.Draw(c);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a medium margin around the first row only, depending on its kind.
        /// </summary>
        private class SpacingItemDecoration : RecyclerView.ItemDecoration
        {
            public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                // Every row except adapter position 0 gets no offset.
                if (parent.GetChildAdapterPosition(view) != 0)
                    return;

                var spacing = view.Resources.GetDimensionPixelOffset(Resource.Dimension.layoutMediumMargin);
                var viewHolder = parent.GetChildViewHolder(view);
                // A stamp at the top gets space above it; an advertisement at the top gets space
                // below it, separating it from the stamps.
                switch ((StampAdapter.ViewType)viewHolder.ItemViewType)
                {
                    case StampAdapter.ViewType.Stamp:
                        outRect.Set(0, spacing, 0, 0);
                        break;
                    case StampAdapter.ViewType.Advertisement:
                        outRect.Set(0, 0, 0, spacing);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Pager adapter with two pages, sales ranking then release, each holding its own list
        /// adapter, and relaying their taps into one stream.
        /// </summary>
        private class StampShopAdapter : RecyclerPagerAdapter
        {
            private readonly StampShopViewModel _viewModel;

            public IObservable<IItemSelectResult> ItemSelected => _itemSelected;

            /// <summary>
            /// Fixed at two pages; GetItemViewType maps position 0 to sales and any other position
            /// to release.
            /// </summary>
            public override int ItemCount => 2;
            private readonly CompositeDisposable _disposables = new CompositeDisposable();
            private readonly Subject<IItemSelectResult> _itemSelected = new Subject<IItemSelectResult>();

            public enum ViewType
            {
                Sales,
                Release,
            }

            public StampShopAdapter(ILifecycleOwner owner, StampShopViewModel viewModel)
                : base(owner)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Rebinding a page only refreshes its list, because the list adapter reads the view
            /// model's current data directly.
            /// </summary>
            public override void OnBindViewHolder(ViewHolder holder, int position)
            {
                ((StampListViewHolder)holder).Adapter.NotifyDataSetChanged();
            }

            /// <summary>
            /// The view type passed in comes from GetItemViewType, so it selects which ordered list
            /// the page shows.
            /// </summary>
            public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = new StampListViewHolder(this, parent, _viewModel, (ViewType)viewType);
                // Each page's taps are forwarded to this adapter's subject; the forwarding
                // subscriptions are disposed in Cleanup.
                holder.Adapter.ItemSelected.SubscribeWeak(x => _itemSelected.OnNext(x)).AddTo(_disposables);
                return holder;
            }

            /// <summary>
            /// Sends a shop event for the ranking or the new-stamp category each time a page
            /// becomes the primary one.
            /// </summary>
            protected override void SetPrimaryItemCore(
                ViewGroup container, int position, Java.Lang.Object? oldItem, Java.Lang.Object? newItem)
            {
                switch ((ViewType)GetItemViewType(position))
                {
                    case ViewType.Sales:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new Shop(Shop.ShopCategory.StampRanking));
                        break;
                    case ViewType.Release:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new Shop(Shop.ShopCategory.StampNew));
                        break;
                }
            }

            /// <summary>
            /// Tab titles come from string resources, sales for position 0 and release otherwise.
            /// </summary>
            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                var t = (ViewType)GetItemViewType(position);
                var resId = t == ViewType.Sales ? Resource.String.stampShop_sales : Resource.String.stampShop_release;
                return new Java.Lang.String(AndroidApplication.Context.GetString(resId));
            }

            public override void Cleanup()
            {
                base.Cleanup();
                _disposables.Dispose();
            }

            public override int GetItemViewType(int position) => position == 0 ? (int)ViewType.Sales : (int)ViewType.Release;

            /// <summary>
            /// One pager page: inflates the list layout and wires a vertical list to a new
            /// StampAdapter for the given page kind.
            /// </summary>
            private class StampListViewHolder : ViewHolder
            {
                public StampAdapter Adapter { get; }

                public StampListViewHolder(
                    ILifecycleOwner owner,
                    ViewGroup viewGroup,
                    StampShopViewModel viewModel,
                    ViewType viewType)
                    : base(owner, viewGroup, Resource.Layout.pager_stamp_shop)
                {
                    // The pager adapter itself is passed as the lifecycle owner for the list
                    // adapter.
                    Adapter = new StampAdapter(owner, viewModel, viewType);
                    var recyclerView = ItemView.FindById<LockableRecyclerView>(Resource.Id.recycler_view)!;
                    var layoutManager = new LinearLayoutManager(viewGroup.Context, LinearLayoutManager.Vertical, false);
                    // Item animations are turned off, so whole-list refreshes redraw without
                    // animating rows.
                    recyclerView.SetItemAnimator(null);
                    recyclerView.SetLayoutManager(layoutManager);
                    // The badge decoration shares the page's adapter so it can ask which rows are
                    // new.
                    recyclerView.AddItemDecoration(new ItemDecoration(Adapter));
                    recyclerView.AddItemDecoration(new SpacingItemDecoration());
                    recyclerView.SetAdapter(Adapter);
                }
            }
        }

        /// <summary>
        /// Base for tap results; OnViewCreated pattern-matches the concrete type to choose between
        /// opening a stamp and running an advertisement.
        /// </summary>
        private abstract class IItemSelectResult
        {
        }

        /// <summary>
        /// Carries the advertisement that was current when its row was tapped.
        /// </summary>
        private class AdvertisementSelect : IItemSelectResult
        {
            public IStampShopAdvertisement Advertisement { get; }

            public AdvertisementSelect(IStampShopAdvertisement advertisement)
            {
                Advertisement = advertisement;
            }
        }

        /// <summary>
        /// Carries the stamp item at the tapped row; its SKU and commodity ids open the detail
        /// screen.
        /// </summary>
        private class StampSelect : IItemSelectResult
        {
            public StampShopItemBase StampItem { get; }

            public StampSelect(StampShopItemBase item)
            {
                StampItem = item;
            }
        }
    }
}
