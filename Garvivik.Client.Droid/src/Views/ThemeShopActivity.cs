/*
 * Shows a theme shop screen with three tabs (sales ranking, new releases, free). Each tab is a
 * page holding a vertical list of rows with three themes each, and the list can start with an
 * advertisement banner row. A tap travels from a row holder's subject, through its ThemeAdapter
 * and then the pager's ThemeShopAdapter, to the activity. The activity then opens the theme detail
 * screen or handles the banner's action. The view model's State drives the loading dialog, tab
 * visibility and the error area, while HasNewPaidItem and HasNewFreeItem draw badge icons on the
 * release and free tabs. Both adapters read their theme lists from the view model on demand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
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
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;
using Mio;
using Color = Android.Graphics.Color;
using Application = Android.App.Application;
using Math = System.Math;

namespace Garvivik.Client.Droid.Views
{
    [UsedImplicitly]
    [Activity(
        Label = "@string/view_miscellaneous_theme_shop",
        ScreenOrientation = ScreenOrientation.Portrait)]
    // 広告申請やバグ報告のためActivityネーム維持.
    public partial class ThemeShopActivity :
        ViewModelActivityBase<ThemeShopActivity.Args, ThemeShopViewModel>
    {
        /// <summary>
        /// Launch arguments for this activity; they carry no data, and ToIntent turns an instance
        /// into the intent that starts the screen.
        /// </summary>
        public class Args : ActivityArgs<ThemeShopActivity>
        {
            /// <summary>
            /// The helpers below create their intents through this parameterless constructor.
            /// </summary>
            [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
            public Args()
            {
            }

            /// <summary>
            /// The free theme campaign takes precedence, and the shop opens only when no campaign
            /// screen was started; true means the shop itself was launched.
            /// </summary>
            public static async Task<bool> StartFreeThemeCampaignOrThemeShopActivityAsync(
                AppCompatActivity caller)
            {
                var started =
                    await FreeThemeCampaignActivity.Args.StartActivityIfNeededAsync(caller);
                if (started)
                {
                    // False covers "the campaign screen opened instead", so callers cannot tell
                    // that apart from other non-starts.
                    return false;
                }

                caller.StartActivity(new Args().ToIntent(caller));
                return true;
            }

            /// <summary>
            /// Fragment overload with the same precedence, plus a guard for a fragment that is no
            /// longer attached.
            /// </summary>
            public static async Task<bool> StartFreeThemeCampaignOrThemeShopActivityAsync(
                GarvivikFragmentBase caller)
            {
                var started =
                    await FreeThemeCampaignActivity.Args.StartActivityIfNeededAsync(caller);
                if (started)
                {
                    return false;
                }

                // Checked after the await, because the fragment can detach while the campaign
                // check runs and RequireContext needs an attached fragment.
                if (!caller.IsAttached()) return false;

                caller.StartActivity(new Args().ToIntent(caller.RequireContext()));
                return true;
            }
        }

        /// <summary>
        /// Base type for the tap results carried through ItemSelected.
        /// </summary>
        private abstract class IItemSelectResult
        {
        }

        /// <summary>
        /// Banner tap result; holds the advertisement value read at the moment of the tap.
        /// </summary>
        private class AdvertisementSelect : IItemSelectResult
        {
            public IThemeShopAdvertisement Advertisement { get; }

            public AdvertisementSelect(IThemeShopAdvertisement advertisement)
            {
                Advertisement = advertisement;
            }
        }

        /// <summary>
        /// Theme tap result; the activity uses the item's SKU and commodity ids to open the detail
        /// screen.
        /// </summary>
        private class ThemeSelect : IItemSelectResult
        {
            public ThemeShopItemBase ThemeItem { get; }

            public ThemeSelect(ThemeShopItemBase item)
            {
                ThemeItem = item;
            }
        }

        /// <summary>
        /// List adapter for one tab. It packs the tab's themes into rows of _columnCount cells, and
        /// when ShouldShowAdvertisement is true, position 0 is the banner row and theme rows start
        /// at 1.
        /// </summary>
        private class ThemeAdapter : CleanableRecyclerViewAdapter
        {
            /// <summary>
            /// Must stay 3, because ThemeItemRowHolder has exactly three fixed cell slots and click
            /// areas.
            /// </summary>
            private const int _columnCount = 3;

            private readonly ThemeShopViewModel _viewModel;
            private readonly ThemeShopAdapter.ViewType _listViewType;

            /// <summary>
            /// Re-read from the view model on each access, so the counts and bindings always use
            /// the current list for this tab's type.
            /// </summary>
            private IReadOnlyList<ThemeShopItemBase> Themes
            {
                get
                {
                    IReadOnlyList<ThemeShopItemBase> items;
                    switch (_listViewType)
                    {
                        case ThemeShopAdapter.ViewType.Sales:
                            items = _viewModel.SalesOrderedItems;
                            break;

                        case ThemeShopAdapter.ViewType.Release:
                            items = _viewModel.ReleaseOrderedItems;
                            break;

                        case ThemeShopAdapter.ViewType.Free:
                            items = _viewModel.FreeItems;
                            break;

                        default:
                            // Reached only if a value outside Sales, Release and Free is passed as
                            // the list type.
                            throw new InvalidOperationException(
                                $"Unknown {nameof(ThemeShopAdapter.ViewType)}: {_listViewType}");
                    }

                    return items;
                }
            }

            /// <summary>
            /// Ceiling division into rows plus one banner row; e.g. 7 themes give (7 + 2) / 3 = 3
            /// rows, and 4 positions with a banner, while 0 themes give 0 rows or just the banner.
            /// </summary>
            public override int ItemCount =>
                ((Themes.Count + _columnCount - 1) / _columnCount) + (_viewModel.ShouldShowAdvertisement ? 1 : 0);

            /// <summary>
            /// Emits banner and theme taps for this tab; ThemeShopAdapter forwards them to the
            /// activity.
            /// </summary>
            private readonly Subject<IItemSelectResult> _itemSelected = new Subject<IItemSelectResult>();

            public IObservable<IItemSelectResult> ItemSelected => _itemSelected;

            /// <summary>
            /// Holds the advertisement subscription and every row holder's click subscription until
            /// Cleanup.
            /// </summary>
            private readonly CompositeDisposable _disposables = new CompositeDisposable();

            public ThemeAdapter(
                ILifecycleOwner owner, ThemeShopViewModel viewModel, ThemeShopAdapter.ViewType viewType)
                : base(owner)
            {
                _viewModel = viewModel;
                // Each new advertisement value rebinds position 0, the banner row.
                _viewModel.Advertisement
                    .SubscribeWeakWithLogging(_ => NotifyItemChanged(0))
                    .AddTo(_disposables);
                _listViewType = viewType;
            }

            /// <summary>
            /// Maps a row position and a column offset to an index in Themes, skipping the banner
            /// row when it is shown; e.g. with a banner, position 2 and offset 1 give (2 - 1) * 3 +
            /// 1 = 4.
            /// </summary>
            private int GetIndex(int position, int offset)
            {
                return ((_viewModel.ShouldShowAdvertisement ? position - 1 : position) * _columnCount) + offset;
            }

            /// <summary>
            /// A theme row gets up to three items; TakeWhile stops at the first index past the
            /// list, so the last row may be short, e.g. 7 themes without a banner at position 2
            /// give indices 6, 7 and 8, but only 6 is kept.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // The holder type here matches the one GetItemViewType chose for position 0.
                if (_viewModel.ShouldShowAdvertisement && position == 0)
                {
                    ((ThemeAdapter.AdvertisementItemHolder)holder).Bind(_viewModel.Advertisement.Value);
                    return;
                }

                ((ThemeAdapter.ThemeItemRowHolder)holder).Bind(
                    Enumerable.Range(0, _columnCount)
                        .Select(x => GetIndex(position, x))
                        .TakeWhile(x => x < Themes.Count)
                        .Select(x => Themes[x])
                        .ToArray());
            }

            /// <summary>
            /// viewType comes from GetItemViewType, so 1 creates the banner holder and 0 a theme
            /// row holder.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // The private enum's values match GetItemViewType's returns: Theme is 0 and
                // Advertisement is 1.
                var type = (ThemeAdapter.ViewType)viewType;
                if (type == ThemeAdapter.ViewType.Advertisement)
                {
                    var holder = new ThemeAdapter.AdvertisementItemHolder(this, parent);

                    // Reads the advertisement when the click happens, not when the row was bound.
                    holder.ItemView.Click += (sender, e) =>
                        _itemSelected.OnNext(new AdvertisementSelect(_viewModel.Advertisement.Value));

                    return holder;
                }
                else
                {
                    var holder = new ThemeAdapter.ThemeItemRowHolder(this, parent);

                    // The row reports only a column index (0-2), and it is turned into a theme
                    // index with the holder's position at tap time, so recycled holders resolve to
                    // their current row.
                    holder.ItemSelected
                        .SubscribeWeakWithLogging(index =>
                            {
                                var target = GetIndex(holder.AdapterPosition, index);
                                // Taps on an empty cell in a short last row point past the list
                                // and are ignored.
                                if (target >= Themes.Count)
                                {
                                    return;
                                }

                                _itemSelected.OnNext(new ThemeSelect(Themes[target]));
                            })
                        .AddTo(_disposables);

                    return holder;
                }
            }

            /// <summary>
            /// Returns 1 only for the banner at position 0 while ads are shown; every other
            /// position is a theme row (0).
            /// </summary>
            public override int GetItemViewType(int position)
            {
                if (!_viewModel.ShouldShowAdvertisement)
                {
                    return 0;
                }

                if (position == 0)
                {
                    return 1;
                }

                return 0;
            }

            /// <summary>
            /// Completes nothing further: disposes the tap subject and all subscriptions held by
            /// this adapter.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();
                _itemSelected.Dispose();
                _disposables.Dispose();
            }

            private enum ViewType
            {
                Theme,
                Advertisement,
            }

            /// <summary>
            /// Starts loading an image into imageView without waiting for it and returns a handle
            /// whose disposal cancels the load. This stops a finished load from writing a stale
            /// image into a holder that was rebound meanwhile.
            /// </summary>
            private static IDisposable LoadImage(
                ImageView imageView, Func<CancellationToken, Task<FilePath>> selector)
            {
                var cts = new CancellationTokenSource();

                async Task LoadImageAsync(CancellationToken cancellationToken)
                {
                    var imagePath = await selector(cancellationToken);
                    // A missing file leaves whatever the view already shows.
                    if (!imagePath.Exists())
                    {
                        return;
                    }

                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // The view must be touched on the main thread, and cancellation is checked
                    // again after each await because a rebind may have cancelled while waiting.
                    await UIDispatcher.OnMainThread();
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    var image = await imagePath.LoadBitmapAsync();
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // A null bitmap also leaves the view unchanged.
                    if (image != null)
                    {
                        imageView.SetImageBitmap(image);
                    }
                }

                // Runs in the background; its result reaches the caller only through the image
                // view.
                LoadImageAsync(cts.Token).Forget();

                // Disposal only requests cancellation, and the running load stops at its next
                // check.
                return Disposable.Create(() => cts.Cancel());
            }

            /// <summary>
            /// Banner row; its view is a single ImageView built in code that is as wide as the
            /// parent with wrap-content height.
            /// </summary>
            private class AdvertisementItemHolder : RecyclerViewViewHolder
            {
                /// <summary>
                /// Assigning a new load disposes the previous one, so rebinding cancels an earlier
                /// pending banner load.
                /// </summary>
                private readonly SerialDisposable _imageLoader = new SerialDisposable();

                public AdvertisementItemHolder(ILifecycleOwner owner, ViewGroup parent)
                    : base(owner,
                        GetImageView(parent.Context))
                {
                }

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

                /// <summary>
                /// Unlike theme cells, the current image is not cleared first, so the old banner
                /// stays visible until the new one is set.
                /// </summary>
                public void Bind(IThemeShopAdvertisement advertisement)
                {
                    var imageView = (ImageView)ItemView;
                    _imageLoader.Disposable = ThemeAdapter.LoadImage(imageView,
                        _ => advertisement.GetImageFileAsync());
                }
            }

            /// <summary>
            /// Row of three theme cells from cell_shop_product_list_item; each of the three click
            /// areas emits its own slot index 0, 1 or 2.
            /// </summary>
            private class ThemeItemRowHolder : RecyclerViewViewHolder
            {
                /// <summary>
                /// Holds one image load per filled cell of the current binding.
                /// </summary>
                private readonly CompositeDisposable _imageLoader = new CompositeDisposable();

                private readonly Subject<int> _itemSelected = new Subject<int>();

                public IObservable<int> ItemSelected => _itemSelected;

                public ThemeItemRowHolder(ILifecycleOwner owner, ViewGroup viewGroup)
                    : base(owner, viewGroup, Resource.Layout.cell_shop_product_list_item)
                {
                    ItemView.FindById<View>(Resource.Id.shop_product_item_area1)
                        .Click += (sender, e) => _itemSelected.OnNext(0);
                    ItemView.FindById<View>(Resource.Id.shop_product_item_area2)
                        .Click += (sender, e) => _itemSelected.OnNext(1);
                    ItemView.FindById<View>(Resource.Id.shop_product_item_area3)
                        .Click += (sender, e) => _itemSelected.OnNext(2);
                }

                /// <summary>
                /// ElementAtOrDefault pads the row to three slots with null, e.g. a single item
                /// binds slot 0 and hides slots 1 and 2.
                /// </summary>
                public void Bind(IReadOnlyList<ThemeShopItemBase> targets)
                {
                    // Clear disposes, and so cancels, the loads from the previous binding before
                    // new ones start.
                    _imageLoader.Clear();

                    for (var i = 0; i < 3; i++)
                    {
                        Bind(i, targets.ElementAtOrDefault(i));
                    }
                }

                /// <summary>
                /// Finds the slot's image, new mark, name and price views by indexing parallel id
                /// arrays with the slot number.
                /// </summary>
                private void Bind(int index, ThemeShopItemBase? target)
                {
                    var imageView = ItemView
                        .FindById<ImageView>(new[]
                        {
                            Resource.Id.shop_product_item_image1,
                            Resource.Id.shop_product_item_image2,
                            Resource.Id.shop_product_item_image3,
                        }[index]);
                    var newMarkImageView = ItemView
                        .FindById<ImageView>(new[]
                        {
                            Resource.Id.shop_product_item_new_mark1,
                            Resource.Id.shop_product_item_new_mark2,
                            Resource.Id.shop_product_item_new_mark3,
                        }[index]);
                    var nameTextView = ItemView
                        .FindById<TextView>(new[]
                        {
                            Resource.Id.shop_product_item_name1,
                            Resource.Id.shop_product_item_name2,
                            Resource.Id.shop_product_item_name3,
                        }[index]);
                    var priceTextView = ItemView
                        .FindById<TextView>(new[]
                        {
                            Resource.Id.shop_product_item_price1,
                            Resource.Id.shop_product_item_price2,
                            Resource.Id.shop_product_item_price3,
                        }[index]);

                    // An empty slot hides all four views, but its click area still emits, which
                    // ThemeAdapter ignores by its bounds check.
                    if (target == null)
                    {
                        imageView.Visibility =
                            newMarkImageView.Visibility =
                                nameTextView.Visibility =
                                    priceTextView.Visibility = ViewStates.Gone;
                        return;
                    }

                    imageView.Visibility =
                        nameTextView.Visibility =
                            priceTextView.Visibility = ViewStates.Visible;

                    // The new mark is shown or hidden per item, while the other three views are
                    // always visible for a filled slot.
                    newMarkImageView.Visibility = target.IsNew.ToViewState();

                    // Clearing the image keeps a recycled cell from showing the previous theme's
                    // picture while the new one loads.
                    imageView.SetImageDrawable(null);
                    priceTextView.Text = target.Price;

                    var loader = ThemeAdapter.LoadImage(imageView, _ => target.GetImageFileAsync());
                    _imageLoader.Add(loader);

                    // Sales items show their rank before the name, as in "3.Name"; all other item
                    // types show the plain name.
                    switch (target)
                    {
                        case ThemeShopSalesOrderedItem salesItem:
                            if (salesItem.IsSalesRankPickup)
                            {
                                // Pickup ranks get a brand colour on the rank digits only;
                                // ExclusiveExclusive keeps the span from extending over the "."
                                // and name appended after it.
                                var spannable = new SpannableStringBuilder();
                                spannable.Append(salesItem.SalesRank.ToString(),
                                    new ForegroundColorSpan(
                                        new Color(ItemView.Context.GetColor(Resource.Color.brand_or_action_031))),
                                    SpanTypes.ExclusiveExclusive);
                                spannable.Append(".");
                                spannable.Append(target.Name);
                                nameTextView.TextFormatted = SpannableString.ValueOf(spannable);
                            }
                            else
                            {
                                nameTextView.Text = salesItem.SalesRank + "." + target.Name;
                            }

                            break;

                        default:
                            nameTextView.Text = target.Name;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Pager adapter with one page per tab. Each page hosts its own ThemeAdapter, whose taps
        /// are merged into one stream, and an analytics event is sent when a page becomes primary.
        /// </summary>
        private class ThemeShopAdapter : RecyclerPagerAdapter
        {
            public enum ViewType
            {
                Sales,
                Release,
                Free
            }

            private readonly ThemeShopViewModel _viewModel;

            public IObservable<IItemSelectResult> ItemSelected => _itemSelected;
            /// <summary>
            /// Fixed at three pages, matching the three positions GetItemViewType accepts.
            /// </summary>
            public override int ItemCount => 3;

            private readonly CompositeDisposable _disposables = new CompositeDisposable();

            private readonly Subject<IItemSelectResult> _itemSelected = new Subject<IItemSelectResult>();

            public ThemeShopAdapter(
                ILifecycleOwner owner, ThemeShopViewModel viewModel)
                : base(owner)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Binding a page only refreshes its inner list, because that adapter reads its items
            /// straight from the view model.
            /// </summary>
            public override void OnBindViewHolder(ViewHolder holder, int position)
            {
                ((ThemeShopAdapter.ThemeListViewHolder)holder).Adapter.NotifyDataSetChanged();
            }

            /// <summary>
            /// The pager's view type is the page's ViewType value, so each page's list shows the
            /// right list of themes.
            /// </summary>
            public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = new ThemeShopAdapter.ThemeListViewHolder(this, parent, _viewModel,
                    (ThemeShopAdapter.ViewType)viewType);
                holder.Adapter.ItemSelected
                    .SubscribeWeak(x => _itemSelected.OnNext(x))
                    .AddTo(_disposables);
                return holder;
            }

            /// <summary>
            /// Sends a shop-category event that matches the page becoming primary.
            /// </summary>
            protected override void SetPrimaryItemCore(
                ViewGroup container, int position, Java.Lang.Object? oldItem, Java.Lang.Object newItem)
            {
                var type = (ThemeShopAdapter.ViewType)GetItemViewType(position);
                switch (type)
                {
                    case ThemeShopAdapter.ViewType.Sales:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                            new Shop(Shop.ShopCategory.ThemeRanking));
                        break;

                    case ThemeShopAdapter.ViewType.Release:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                            new Shop(Shop.ShopCategory.ThemeNew));
                        break;

                    case ThemeShopAdapter.ViewType.Free:
                        GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                            new Shop(Shop.ShopCategory.ThemeFree));
                        break;
                }
            }

            /// <summary>
            /// Tab titles are looked up from string resources through the application context, with
            /// the same position-to-type mapping as the pages.
            /// </summary>
            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                var type = (ThemeShopAdapter.ViewType)GetItemViewType(position);
                var context = Application.Context;
                string pageTitle;
                switch (type)
                {
                    case ThemeShopAdapter.ViewType.Sales:
                        pageTitle = context.GetString(Resource.String.shop_sales);
                        break;

                    case ThemeShopAdapter.ViewType.Release:
                        pageTitle = context.GetString(Resource.String.shop_release);
                        break;

                    case ThemeShopAdapter.ViewType.Free:
                        pageTitle = context.GetString(Resource.String.shop_free);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(position));
                }

                return new Java.Lang.String(pageTitle);
            }

            /// <summary>
            /// Disposes the subscriptions that forward each page's taps.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();
                _disposables.Dispose();
            }

            /// <summary>
            /// Page order is Sales, Release, Free, which _releaseTabIndex and _freeTabIndex rely
            /// on; any other position throws.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                ThemeShopAdapter.ViewType type;
                switch (position)
                {
                    case 0:
                        type = ThemeShopAdapter.ViewType.Sales;
                        break;

                    case 1:
                        type = ThemeShopAdapter.ViewType.Release;
                        break;

                    case 2:
                        type = ThemeShopAdapter.ViewType.Free;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(position));
                }

                return (int)type;
            }

            /// <summary>
            /// Page view from cell_shopping_list, with a vertical RecyclerView driven by a
            /// ThemeAdapter for this page's type.
            /// </summary>
            private class ThemeListViewHolder : RecyclerPagerAdapter.ViewHolder
            {
                public ThemeAdapter Adapter { get; }

                public ThemeListViewHolder(
                    ILifecycleOwner owner,
                    ViewGroup viewGroup,
                    ThemeShopViewModel viewModel,
                    ThemeShopAdapter.ViewType viewType)
                    : base(owner, viewGroup, Resource.Layout.cell_shopping_list)
                {
                    Adapter = new ThemeAdapter(owner, viewModel, viewType);
                    var recyclerView = ItemView.FindById<RecyclerView>(Resource.Id.shop_product_list);

                    var layout = new LinearLayoutManager(viewGroup.Context, LinearLayoutManager.Vertical, false);
                    // Without an item animator, banner updates through NotifyItemChanged rebind
                    // without change animations.
                    recyclerView.SetItemAnimator(null);
                    recyclerView.SetLayoutManager(layout);
                    recyclerView.SetAdapter(Adapter);
                }
            }
        }

        /// <summary>
        /// Runs the web content action of a tapped banner.
        /// </summary>
        private readonly WebContentsActionHandler _handler;

        /// <summary>
        /// Assigned in OnViewCreated.
        /// </summary>
        private ThemeShopAdapter _themeShopAdapter;
        /// <summary>
        /// Handle of the shown loading dialog; null when none is shown, which SetupView uses to
        /// avoid showing a second one.
        /// </summary>
        private IDisposable? _loadingIndicator;
        /// <summary>
        /// These view properties look the view up again on each access.
        /// </summary>
        private TabLayout TabLayout => FindViewById<TabLayout>(Resource.Id.shop_product_category_tab_layout);
        private View ErrorArea => FindViewById<View>(Resource.Id.error_area);
        private Button RetryButton => FindViewById<Button>(Resource.Id.error_retry_button);

        protected override bool RequireApplicationStarted => true;
        protected override bool RequireReloadOnResumed => false;
        protected override int LayoutResource => Resource.Layout.activity_themeshop;
        protected override ToolbarType ToolbarType => ToolbarType.Close;
        /// <summary>
        /// User interaction stays blocked until loading ends, either with data or in the offline
        /// error state.
        /// </summary>
        protected override IObservable<Unit> BlockInteractionUntilObservable =>
            ViewModel.State
                .Where(x => x == ThemeShopState.Loaded || x == ThemeShopState.Offline)
                .Select(_ => Unit.Default);

        /// <summary>
        /// This screen always uses the system theme provider instead of the user-selected theme.
        /// </summary>
        public override IThemeProvider GarvivikTheme =>
            PlatformGarvivikApplication.Current.ThemeProvider.ForceSystem;

        /// <summary>
        /// Tab positions for the release and free pages; they must match
        /// ThemeShopAdapter.GetItemViewType.
        /// </summary>
        private const int _releaseTabIndex = 1;
        private const int _freeTabIndex = 2;

        /// <summary>
        /// Registers custom tab result handling for banners that open web pages.
        /// </summary>
        public ThemeShopActivity()
        {
            _handler = new WebContentsActionHandler(this);
            UrlHelper.RegisterCustomTabsResultAction(this);
        }

        protected override ThemeShopViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new ThemeShopViewModel(lifecycle);
        }

        protected override void InitializeViewModel(ThemeShopViewModel viewModel, Args args)
        {
            // Runs without being awaited; progress and results are reported through
            // ViewModel.State.
            viewModel.InitializeAsync().Forget();
        }

        protected override void OnViewCreated()
        {
            // The dialog shows at once and is dismissed by SetupView when State reaches Loaded or
            // Offline.
            ShowLoadingIndicator();

            var viewPager = FindViewById<ViewPager>(Resource.Id.theme_shop);
            var tabLayout = TabLayout;

            _themeShopAdapter = new ThemeShopAdapter(ViewLifecycleOwner, ViewModel);
            viewPager.Adapter = _themeShopAdapter;

            // Creates one tab per pager page, using GetPageTitleFormatted for the labels.
            tabLayout.SetupWithViewPager(viewPager);

            // Skip(1) drops the first selection event; each later one refreshes the banner, and
            // selecting the release or free tab marks that category as viewed, while the sales tab
            // marks nothing.
            Observable.FromEventPattern<TabLayout.TabSelectedEventArgs>(
                    h => tabLayout.TabSelected += h,
                    h => tabLayout.TabSelected -= h)
                .Skip(1)
                .SubscribeWeakWithLogging(x =>
                {
                    ViewModel.RefreshAdvertisement().Forget();
                    switch (x.EventArgs.Tab.Position)
                    {
                        case _releaseTabIndex:
                            ViewModel.UpdatePaidItemLastViewedAt().Forget();
                            break;
                        case _freeTabIndex:
                            ViewModel.UpdateFreeItemLastViewedAt().Forget();
                            break;
                    }
                })
                .AddTo(LifetimeCleanable);
            
            // Banner taps go to OnBannerTappedAsync; theme taps open the detail screen for that
            // theme's SKU and commodity ids.
            _themeShopAdapter.ItemSelected
                .SubscribeAsViewAction(this, async item =>
                {
                    switch (item)
                    {
                        case AdvertisementSelect select:
                            await OnBannerTappedAsync(select.Advertisement);
                            break;

                        case ThemeSelect select:
                            var args = new ThemeShopDetailActivity.Args(
                                select.ThemeItem.ThemeCommoditySKUId,
                                select.ThemeItem.ThemeCommodityId);

                            StartActivity(args.ToIntent(this));
                            break;
                    }
                })
                .AddTo(LifetimeCleanable);

            // Retry only reloads the view model, and the State subscription then updates the
            // screen.
            RetryButton.ClickAsViewAction(this, () => ViewModel.ReloadAsync());
        }

        /// <summary>
        /// Maps each load state to the loading dialog, the tabs and the error area, and binds the
        /// new item badges to their tabs.
        /// </summary>
        protected override void SetupView(ThemeShopViewModel viewModel)
        {
            viewModel.State
                .SubscribeWeakWithLogging(state =>
                {
                    switch (state)
                    {
                        case ThemeShopState.Initial:
                        case ThemeShopState.Loading:
                            // Avoids showing a second dialog and skips showing one while the
                            // activity is not running.
                            if (_loadingIndicator == null && IsRunning.Value)
                            {
                                ShowLoadingIndicator();
                            }

                            // Tabs stay hidden until there is data to show.
                            TabLayout.Visibility = ViewStates.Invisible;
                            ErrorArea.Visibility = ViewStates.Invisible;
                            break;

                        case ThemeShopState.Loaded:
                            // Disposes the dialog and clears the handle so that a later loading
                            // state can show a new one.
                            _loadingIndicator?.Dispose();
                            _loadingIndicator = null;

                            TabLayout.Visibility = ViewStates.Visible;
                            ErrorArea.Visibility = ViewStates.Invisible;

                            // Null-conditional because the adapter is assigned in OnViewCreated; a
                            // refresh makes every page rebind its list.
                            _themeShopAdapter?.NotifyDataSetChanged();
                            break;

                        case ThemeShopState.Offline:
                            _loadingIndicator?.Dispose();
                            _loadingIndicator = null;

                            TabLayout.Visibility = ViewStates.Invisible;
                            ErrorArea.Visibility = ViewStates.Visible;
                            break;

                        default:
                            // Any state not handled above throws.
                            throw new ArgumentOutOfRangeException(nameof(state), state, null);
                    }
                })
                .AddTo(SetupViewCleanable);
            
            // Badge for new paid items on the release tab; the next subscription does the same for
            // free items on the free tab.
            viewModel.HasNewPaidItem
                .SubscribeWeakWithLogging(b => UpdateNewItemIcon(_releaseTabIndex, b))
                .AddTo(SetupViewCleanable);
            
            viewModel.HasNewFreeItem
                .SubscribeWeakWithLogging(b => UpdateNewItemIcon(_freeTabIndex, b))
                .AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// Draws a badge icon as the tab's foreground, just right of and slightly above the tab's
        /// text child. Each inset is worked out so the drawable keeps its intrinsic size, e.g. tab
        /// width 300, text right 200 and icon width 20 give left 205 and right 300 - 200 - 20 - 5 =
        /// 75, so 20 pixels remain; the vertical insets work the same way, shifted 8 pixels up. The
        /// margins are raw pixels.
        /// </summary>
        private void UpdateNewItemIcon(int position, bool hasNewItem)
        {
            var tabView = TabLayout.GetTabAt(position).View;
            if (hasNewItem)
            {
                var drawable = GetDrawable(Resource.Drawable.theme_shop_new_tab_icon);
                // The tab's text is taken as child 1; if it is missing, nothing changes and an
                // earlier badge stays.
                var textView = tabView.GetChildAt(1);
                if (textView == null) return;

                var widthMargin = 5;
                var heightMargin = 8;
                var foreground = new InsetDrawable(drawable,
                    textView.Right + widthMargin,
                    textView.Top - heightMargin,
                    tabView.Width - textView.Right - drawable.IntrinsicWidth - widthMargin,
                    tabView.Height - textView.Top - drawable.IntrinsicHeight + heightMargin);
                tabView.Foreground = foreground;
            }
            else
            {
                // Removing the foreground is the only thing that clears the badge.
                tabView.Foreground = null;
            }
        }

        /// <summary>
        /// Shows the communicating progress dialog and keeps its handle so it can be disposed when
        /// loading ends.
        /// </summary>
        private void ShowLoadingIndicator()
        {
            _loadingIndicator = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).
                Show(this);
        }
        
        /// <summary>
        /// Sends a house ad click event for the banner type and action, then carries out the
        /// banner. Web content banners go through _handler, web page banners open in custom tabs,
        /// and other advertisement types do nothing.
        /// </summary>
        private async Task OnBannerTappedAsync(IThemeShopAdvertisement advertisement)
        {
            switch (advertisement)
            {
                case ThemeShopWebContentsActionAdvertisement webItem:
                {
                    switch (webItem.Action)
                    {
                        case WebContentsAction.PlanGuidance _:
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new HouseAdClicked("theme_list_plan"));
                            break;
                        
                        case WebContentsAction.StampShopDetail _:
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new HouseAdClicked("theme_list_stamp"));
                            break;
                        
                        case WebContentsAction.ThemeShopDetail _:
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new HouseAdClicked("theme_list_theme"));
                            break;
                        
                        case WebContentsAction.InAppWeb _:
                            GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                                new HouseAdClicked("theme_list_in_app_web"));
                            break;
                    }
                    
                    // Invoked for every action, including action types that sent no analytics
                    // event above.
                    await _handler.InvokeAsync(webItem.Action);
                        
                    break;
                }

                case ThemeShopWebPageAdvertisement webItem:
                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                        new HouseAdClicked("theme_list_web"));

                    // Opens the banner's URI in custom tabs, whose results were registered in the
                    // constructor.
                    await UrlHelper.OpenUrlUsingCustomTabsAsync(webItem.Uri, this);
                    break;
            }
        }
    }
}
