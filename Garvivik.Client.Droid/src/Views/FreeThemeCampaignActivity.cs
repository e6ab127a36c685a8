/*
 * Shows the free theme campaign as a vertical list: the first row is a fixed advertisement layout,
 * and each later row shows up to three theme items from the view model's Items. The static Args
 * helpers run an availability check behind a progress dialog and decide whether to open the
 * screen. Once open, the view model loads in the background while a progress dialog is shown. Its
 * State stream then switches between that dialog, the error area with its retry button, and the
 * list. A tap on a theme image goes from the row holder's column index, through the adapter's
 * ItemSelected stream, to a detail screen opened for result; an applied result closes this screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Shared.Disposables;
using AppResource = Garvivik.Client.Droid.Resource;
using R = Garvivik.Client.Droid.Resource;
using AppPlatformApplication = Garvivik.Client.Droid.PlatformGarvivikApplication;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_miscellaneous_free_theme_campaign",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait
    )]
    [UsedImplicitly]
    public partial class FreeThemeCampaignActivity : ViewModelActivityBase<FreeThemeCampaignActivity.Args, FreeThemeCampaignViewModel>
    {
        public class Args : ActivityArgs<FreeThemeCampaignActivity>
        {
            /// <summary>
            /// シリアライズのため public で公開していますが、直接操作することを想定していません。
            /// </summary>
            [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
            public Args()
            {
            }

            /// <summary>
            /// Awaits the availability check while a communicating progress dialog is shown; the
            /// using declaration dismisses it when the method returns. It returns false only when
            /// the check succeeded and said the screen is not needed. A failed check starts nothing
            /// but still reaches DisplayMessageIfNeeded and returns true, as does a successful
            /// launch.
            /// </summary>
            public static async Task<bool> StartActivityIfNeededAsync(AppCompatActivity caller)
            {
                using var inProgress = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(caller);
                var isNeeded = await FreeThemeCampaignViewModel.CheckFirstRunPresentShopAvailabilityAsync();
                // Returns to the main thread after the await so starting the activity and showing
                // messages run on the UI thread.
                await UIDispatcher.OnMainThread();

                if (isNeeded.IsSucceeded)
                {
                    if (!isNeeded.Data) return false;
                    caller.StartActivity(new Args().ToIntent(caller));
                }
                isNeeded.DisplayMessageIfNeeded(caller);
                return true;
            }

            /// <summary>
            /// Same flow as the activity overload, with one extra early false when the fragment is
            /// no longer attached after the await, because RequireContext needs an attached
            /// fragment.
            /// </summary>
            public static async Task<bool> StartActivityIfNeededAsync(GarvivikFragmentBase caller)
            {
                using var inProgress = await ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).ShowAsync(caller);
                var isNeeded = await FreeThemeCampaignViewModel.CheckFirstRunPresentShopAvailabilityAsync();
                await UIDispatcher.OnMainThread();

                if (isNeeded.IsSucceeded)
                {
                    if (!isNeeded.Data) return false;
                    if (!caller.IsAttached("Fragment がアタッチされていません")) return false;
                    caller.StartActivity(new Args().ToIntent(caller.RequireContext()));
                }
                isNeeded.DisplayMessageIfNeeded(caller);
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
        /// Tap result that carries the theme item the user chose.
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
        /// These view lookups run FindViewById on every access rather than caching the view.
        /// </summary>
        private View ErrorArea => FindViewById<View>(AppResource.Id.expired_area);
        private Button RetryButton => FindViewById<Button>(AppResource.Id.bad_network_reload);
        private RecyclerView RecyclerView => FindViewById<RecyclerView>(AppResource.Id.theme_shop_recycler_view);
        protected override bool RequireApplicationStarted => true;
        protected override bool RequireReloadOnResumed => false;
        protected override int LayoutResource => R.Layout.free_theme_campaign;
        protected override ToolbarType ToolbarType => ToolbarType.Close;
        /// <summary>
        /// Interaction stays blocked through Initial and Loading; only Loaded or Offline emit a
        /// value.
        /// </summary>
        protected override IObservable<Unit> BlockInteractionUntilObservable
            => ViewModel.State.Where(x => x == ThemeShopState.Loaded || x == ThemeShopState.Offline).Select(x => Unit.Default);

        public override IThemeProvider GarvivikTheme => AppPlatformApplication.Current.ThemeProvider.ForceSystem;

        /// <summary>
        /// Handle of the currently shown progress dialog, or null when none is shown; the state
        /// handler disposes and clears it on Loaded or Offline.
        /// </summary>
        private IDisposable? _loadingIndicator;

        public FreeThemeCampaignActivity()
        {
            // Registered in the constructor so the result of the detail screen is received; the
            // screen closes only when that result says the theme was applied.
            RegisterOnViewResult<ThemeShopDetailResult>(result =>
            {
                if (result.IsApplied) Finish();
            });
        }

        protected override FreeThemeCampaignViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new FreeThemeCampaignViewModel(lifecycle);

        protected override void InitializeViewModel(FreeThemeCampaignViewModel viewModel, Args args)
        {
            // Loading runs fire-and-forget; its outcome reaches the view only through State.
            viewModel.InitializeAsync().Forget();
        }

        protected override void OnViewCreated()
        {
            // Shows the dialog before any State arrives; the null check in SetupView then keeps
            // Initial or Loading from opening a second one.
            ShowLoadingIndicator();

            var layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            // With no item animator, rows redraw without change animations.
            RecyclerView.SetItemAnimator(null);
            RecyclerView.SetLayoutManager(layoutManager);
            // The adapter is also kept in a field so the Loaded state can call
            // NotifyDataSetChanged on it.
            RecyclerView.SetAdapter(_themeAdapter = new ThemeAdapter(ViewLifecycleOwner, ViewModel));

            _themeAdapter.ItemSelected.SubscribeAsViewAction(this, item =>
            {
                switch (item)
                {
                    case ThemeSelect select:
                        // The detail screen gets the SKU id and commodity id with IsFreeCampaign
                        // set. It is started for result so the constructor's ThemeShopDetailResult
                        // handler sees the outcome.
                        var request = new ThemeShopDetailActivity.Args(select.ThemeItem.ThemeCommoditySKUId, select.ThemeItem.ThemeCommodityId)
                        {
                            IsFreeCampaign = true,
                        };
                        StartActivityForResult<ThemeShopDetailActivity>(request);
                        break;
                }
            }).AddTo(LifetimeCleanable);

            // Retry only asks the view model to reload; the views then follow the State changes it
            // produces.
            RetryButton.ClickAsViewAction(this, () => ViewModel.ReloadAsync(), ExecutingViewState.KeepCurrent);
        }

        protected override void SetupView(FreeThemeCampaignViewModel viewModel)
        {
            viewModel.State.SubscribeWeakWithLogging(state =>
            {
                switch (state)
                {
                    case ThemeShopState.Initial:
                    case ThemeShopState.Loading:
                        // Shows a dialog only if none is up, so a dialog opened earlier is reused
                        // rather than stacked.
                        if (_loadingIndicator == null) ShowLoadingIndicator();
                        ErrorArea.Visibility = ViewStates.Invisible;
                        RecyclerView.Visibility = ViewStates.Invisible;
                        break;
                    case ThemeShopState.Loaded:
                        // Clearing the field lets a later Loading state show a fresh dialog.
                        _loadingIndicator?.Dispose();
                        _loadingIndicator = null;
                        ErrorArea.Visibility = ViewStates.Invisible;
                        RecyclerView.Visibility = ViewStates.Visible;
                        // Rebinds every row; ItemCount is read from the view model's current
                        // Items.
                        _themeAdapter?.NotifyDataSetChanged();
                        break;
                    case ThemeShopState.Offline:
                        _loadingIndicator?.Dispose();
                        _loadingIndicator = null;
                        ErrorArea.Visibility = ViewStates.Visible;
                        RecyclerView.Visibility = ViewStates.Invisible;
                        break;
                    // Any state outside the four handled ones throws.
                    default: throw new ArgumentOutOfRangeException(nameof(state), state, null);
                }
            }).AddTo(SetupViewCleanable);
        }

        private void ShowLoadingIndicator()
        {
            // Stores the dialog handle so the state handler can dismiss it later.
            _loadingIndicator = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating).Show(this);
        }

        #region Adapter

        private ThemeAdapter? _themeAdapter;

        /// <summary>
        /// Position 0 uses Advertisement; every other position uses Theme.
        /// </summary>
        private enum ViewType
        {
            Theme,
            Advertisement,
        }

        private class ThemeAdapter : CleanableRecyclerViewAdapter
        {
            /// <summary>
            /// Matches the three image slots (left, center, right) in each row layout.
            /// </summary>
            private const int _columnCount = 3;

            private readonly FreeThemeCampaignViewModel _viewModel;

            private IReadOnlyList<ThemeShopItemBase> Themes => _viewModel.Items;

            /// <summary>
            /// Number of theme rows, rounded up, plus one advertisement row. For example, 7 themes
            /// give (7 + 2) / 3 = 3 rows plus 1, so 4; 0 themes give only the advertisement row.
            /// </summary>
            public override int ItemCount => (Themes.Count + _columnCount - 1) / _columnCount + 1;

            public IObservable<IItemSelectResult> ItemSelected => _itemSelected;
            /// <summary>
            /// Disposed in Cleanup together with the holder subscriptions below.
            /// </summary>
            private readonly Subject<IItemSelectResult> _itemSelected = new Subject<IItemSelectResult>();
            private readonly CompositeDisposable _disposables = new CompositeDisposable();

            public ThemeAdapter(ILifecycleOwner owner, FreeThemeCampaignViewModel viewModel) : base(owner)
            {
                _viewModel = viewModel;
            }

            /// <summary>
            /// Maps a list position and column to an index in Themes, skipping the advertisement
            /// row: position 1 covers indices 0 to 2, and position 3 with offset 1 gives (3 − 1) ×
            /// 3 + 1 = 7.
            /// </summary>
            private int GetIndex(int position, int offset) => (position - 1) * _columnCount + offset;

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // Position 0 is the advertisement holder and needs no binding. Other rows take up
                // to three indices and stop at Count: with 7 themes, position 3 gets only index 6,
                // and the holder hides the two empty slots.
                if (position > 0)
                {
                    ((ThemeItemRowHolder)holder).Bind(Enumerable.Range(0, _columnCount).Select(x => GetIndex(position, x)).TakeWhile(x => x < Themes.Count).Select(x => Themes[x]).ToArray());
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                switch ((ViewType) viewType)
                {
                    case ViewType.Advertisement:
                        var ad = new AdvertisementItemHolder(this, parent);
                        return ad;
                    default:
                        var holder = new ThemeItemRowHolder(this, parent);
                        // Converts the tapped column to a theme index using the holder's position
                        // at tap time, so a recycled holder reports its current row. Taps on slots
                        // past the end of Themes are ignored.
                        holder.ItemSelected.SubscribeWeakWithLogging(index =>
                        {
                            var actualIndex = GetIndex(holder.AdapterPosition, index);
                            if (actualIndex >= Themes.Count) return;
                            this._itemSelected.OnNext(new ThemeSelect(Themes[actualIndex]));
                        }).AddTo(_disposables);
                        return holder;
                }
            }

            public override int GetItemViewType(int position)
            {
                switch (position)
                {
                    case 0:
                        return (int) ViewType.Advertisement;
                    default:
                        return (int) ViewType.Theme;
                }
            }

            /// <summary>
            /// Runs the base cleanup, then disposes the selection subject and every holder
            /// subscription.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();
                _itemSelected.Dispose();
                _disposables.Dispose();
            }

            /// <summary>
            /// Only inflates the advertisement layout; it binds no data.
            /// </summary>
            private class AdvertisementItemHolder : RecyclerViewViewHolder
            {
                public AdvertisementItemHolder(ILifecycleOwner owner, ViewGroup parent)
                    : base(owner, parent, R.Layout.free_theme_campaign_advertisement)
                {
                }
            }

            private class ThemeItemRowHolder : RecyclerViewViewHolder
            {
                public IObservable<int> ItemSelected => _itemSelected;
                /// <summary>
                /// Holds the image loads of the current Bind; clearing it disposes them, which
                /// cancels loads still pending for the previous items.
                /// </summary>
                private readonly CompositeDisposable _imageLoader = new CompositeDisposable();
                private readonly Subject<int> _itemSelected = new Subject<int>();

                public ThemeItemRowHolder(ILifecycleOwner owner, ViewGroup viewGroup)
                    : base(owner, viewGroup, R.Layout.free_theme_campaign_row)
                {
                    // Each image's click emits its column number 0 to 2. localI gives each handler
                    // its own copy, because a for loop shares one variable across all iterations.
                    var imageIds = new[] { R.Id.theme_shop_item_image_left, R.Id.theme_shop_item_image_center, R.Id.theme_shop_item_image_right };
                    for (var i = 0; i < imageIds.Length; ++i)
                    {
                        var localI = i;
                        ItemView.FindById<View>(imageIds[i]).Click += (sender, e) =>
                        {
                            _itemSelected.OnNext(localI);
                        };
                    }
                }

                /// <summary>
                /// Cancels the previous loads, then fills all three columns. ElementAtOrDefault
                /// yields null for columns past the end of targets, and those columns are hidden.
                /// </summary>
                public void Bind(IReadOnlyList<ThemeShopItemBase> targets)
                {
                    _imageLoader.Clear();
                    for (var i = 0; i < _columnCount; ++i)
                    {
                        Bind(i, targets.ElementAtOrDefault(i));
                    }
                }

                private void Bind(int index, ThemeShopItemBase? target)
                {
                    var imageViewIds = new[] { R.Id.theme_shop_item_image_left, R.Id.theme_shop_item_image_center, R.Id.theme_shop_item_image_right };
                    var indicatorIds = new[] { R.Id.theme_shop_item_outline_left, R.Id.theme_shop_item_outline_center, R.Id.theme_shop_item_outline_right };
                    var titleIds = new[] { R.Id.theme_shop_item_text_left, R.Id.theme_shop_item_text_center, R.Id.theme_shop_item_text_right };
                    var descriptionIds = new[] { R.Id.theme_shop_item_sub_text_left, R.Id.theme_shop_item_sub_text_center, R.Id.theme_shop_item_sub_text_right };
                    var imageView = ItemView.FindById<ImageView>(imageViewIds[index]);
                    var newIndicator = ItemView.FindById<ImageView>(indicatorIds[index]);
                    var title = ItemView.FindById<TextView>(titleIds[index]);
                    var description = ItemView.FindById<TextView>(descriptionIds[index]);

                    // An empty slot hides the image, title, description and new indicator alike.
                    if (target == null)
                    {
                        imageView.Visibility = title.Visibility = description.Visibility = newIndicator.Visibility = ViewStates.Gone;
                        return;
                    }

                    imageView.Visibility = title.Visibility = description.Visibility = ViewStates.Visible;
                    // The new indicator appears only when the item's IsNew is true.
                    newIndicator.Visibility = target.IsNew.ToViewState();

                    // Clears the old picture and description so a recycled row shows nothing stale
                    // while the new image loads.
                    imageView.SetImageDrawable(null);
                    title.Text = target.Name;
                    description.Text = null;

                    // The load is added to _imageLoader, so the next Bind on this holder cancels
                    // it.
                    LoadImage(imageView, ct => target.GetImageFileAsync()).AddTo(_imageLoader);
                }
            }

            /// <summary>
            /// Starts the load without awaiting it and returns a disposable that cancels its token.
            /// The cancellation check runs after the path is fetched, after the switch to the main
            /// thread, and after the bitmap is decoded, so a cancelled load never sets an image. A
            /// missing file leaves the view empty.
            /// </summary>
            private static IDisposable LoadImage(ImageView imageView, Func<System.Threading.CancellationToken, Task<Mio.FilePath>> selector)
            {
                var cts = new System.Threading.CancellationTokenSource();
                async Task Load(System.Threading.CancellationToken cancellationToken)
                {
                    var imagePath = await selector(cancellationToken);
                    if (!imagePath.Exists()) return;
                    if (cancellationToken.IsCancellationRequested) return;
                    await UIDispatcher.OnMainThread();
                    if (cancellationToken.IsCancellationRequested) return;
                    if (await imagePath.LoadBitmapAsync(true) is { } bitmap && !cancellationToken.IsCancellationRequested) imageView.SetImageBitmap(bitmap);
                }
                Load(cts.Token).Forget();
                return System.Reactive.Disposables.Disposable.Create(() => cts.Cancel());
            }
        }
        #endregion
    }
}
