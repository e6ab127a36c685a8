/*
 * Drives the theme detail screen as a small state machine exposed through reactive properties.
 * Loading replaces the current item detail. Purchasing runs through that detail and reports
 * failures on a notification stream. The abstract base owns the state, the item, the notifications
 * and a plan-change subscription that triggers reloads. Subclasses only decide how a detail is
 * obtained: a remote commodity looked up by SKU or by commodity id, or a theme already installed
 * in the package manager. Dispose releases the subscription and the current item.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Reactive;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Responses.Commerce;
using Mio;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public abstract class ThemeShopDetailBase : IDisposable
    {
        /// <summary>
        /// Fixed text used when the purchase throws; the exception itself only goes to the log.
        /// </summary>
        private static readonly string _purchaseErrorMessage = $"通信に失敗しました。通信環境を確認して{Environment.NewLine}再度お試しください。";

        private readonly bool _isFreeCampaign;

        private readonly CompositeDisposable _lifetimeDisposables = new();

        /// <summary>
        /// Scratch folder under the app temp directory, resolved and created on first access and
        /// handed to every item detail for its downloaded images.
        /// </summary>
        internal readonly Lazy<DirectoryPath> BaseDirectory = new(() => GarvivikApplication.Current.Directories.Temp.ChildDirectory("ThemeShop").EnsureCreated());

        /// <summary>
        /// On each load it moves to Loading, then to Loaded or Offline; around a purchase it goes
        /// Purchasing and then back to Loaded.
        /// </summary>
        private readonly ReactiveProperty<ThemeShopDetailState> _state = new(ThemeShopDetailState.Initial);
        public IReadOnlyReactiveProperty<ThemeShopDetailState> State => _state;

        private readonly ReactiveProperty<ThemeShopItemDetailBase?> _item = new();
        public IReadOnlyReactiveProperty<ThemeShopItemDetailBase?> Item => _item;

        /// <summary>
        /// Carries failure reasons from purchases only; a successful purchase emits nothing here.
        /// </summary>
        private readonly Subject<string> _notification = new();

        public IObservable<string> Notification => _notification;

        /// <summary>
        /// Each plan change that passes the operator reloads with skuWillBeChanged set to true,
        /// which makes ThemeShopDetail drop its remembered SKU. The subscription is held in
        /// _lifetimeDisposables until Dispose.
        /// </summary>
        protected ThemeShopDetailBase(bool isFreeCampaign)
        {
            _isFreeCampaign = isFreeCampaign;

            GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan
                .SkipLatestValueOnSubscribe()
                .Subscribe(_ => GetAll(true))
                .AddTo(_lifetimeDisposables);
        }

        /// <summary>
        /// Fire-and-forget entry point; callers follow progress through State and Item instead of
        /// awaiting.
        /// </summary>
        public void GetAll(bool skuWillBeChanged)
        {
            GetAllAsync(skuWillBeChanged).Forget();
        }

        private async Task GetAllAsync(bool skuWillBeChanged)
        {
            _state.Value = ThemeShopDetailState.Loading;

            // The old detail is disposed before being cleared so that its theme listener is
            // released; observers see a null item while State is Loading.
            _item.Value?.Dispose();
            _item.Value = null;

            var optionalItem = await GetItemDetailAsync(skuWillBeChanged);
            // Null means the fetch failed and was already logged; Item stays null.
            if (optionalItem == null)
            {
                _state.Value = ThemeShopDetailState.Offline;
                return;
            }

            _item.Value = optionalItem;
            _state.Value = ThemeShopDetailState.Loaded;

            // もし「NEW」の場合、Updateタブに表示されている金額が消されるようにする
            if (optionalItem.IsNew)
            {
                GarvivikApplication.Current.UpdateNotification.MarkVisited(MasterNotificationFeedCategory.ThemeShop);
            }
        }

        /// <summary>
        /// Purchases the loaded detail. With no item loaded, it returns a failure at once and
        /// leaves State untouched. Failures, whether returned by the detail or built from an
        /// exception, are also pushed to Notification. Once Purchasing is set, the finally block
        /// restores Loaded on every path.
        /// </summary>
        public async Task<IShopItemPurchaseResult> PerformOperationAsync()
        {
            var currentItem = Item.Value;
            if (currentItem == null) return new ShopItemPurchaseFailureResult("商品が見つかりませんでした。");

            try
            {
                _state.Value = ThemeShopDetailState.Purchasing;

                var result = await currentItem.PurchaseAndDownloadAsync();

                switch (result)
                {
                    case ShopItemPurchaseFailureResult failure:
                        _notification.OnNext(failure.Reason);
                        break;
                    case ShopItemPurchaseSuccessResult:
                        // Only on free-campaign screens, a success is tracked as a PresentOffer
                        // event with the theme id and name.
                        if (_isFreeCampaign) GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new PresentOffer(ThemeId.UnsafeGetValue(currentItem.ThemeId), currentItem.Name, "free_theme_campaign"));
                        break;
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                var result = new ShopItemPurchaseFailureResult(_purchaseErrorMessage);
                _notification.OnNext(result.Reason);
                return result;
            }
            finally
            {
                _state.Value = ThemeShopDetailState.Loaded;
            }
        }

        public void Dispose()
        {
            // Stops plan-driven reloads, then releases the current detail and its theme listener.
            _lifetimeDisposables.Dispose();

            _item.Value?.Dispose();
        }

        /// <summary>
        /// Returns the detail to show, or null when it cannot be obtained. skuWillBeChanged asks
        /// the implementation to forget any cached selection.
        /// </summary>
        protected abstract Task<ThemeShopItemDetailBase?> GetItemDetailAsync(bool skuWillBeChanged);
    }

    /// <summary>
    /// Detail for a remote commodity. It keeps the SKU of the last successful load so that later
    /// reloads ask for that exact SKU.
    /// </summary>
    public class ThemeShopDetail : ThemeShopDetailBase
    {
        private readonly ThemeCommodityId _themeCommodityId;

        private ThemeCommoditySKUId? _themeCommoditySKUId;

        public ThemeShopDetail(ThemeCommoditySKUId themeCommoditySKUId, ThemeCommodityId themeCommodityId, bool isFreeCampaign) : base(isFreeCampaign)
        {
            _themeCommoditySKUId = themeCommoditySKUId;
            _themeCommodityId = themeCommodityId;
        }

        /// <summary>
        /// With no initial SKU, the first load goes through the commodity-id lookup.
        /// </summary>
        public ThemeShopDetail(ThemeCommodityId themeCommodityId, bool isFreeCampaign) : base(isFreeCampaign)
        {
            _themeCommodityId = themeCommodityId;
        }

        protected override async Task<ThemeShopItemDetailBase?> GetItemDetailAsync(bool skuWillBeChanged)
        {
            var shopClient = new ThemeShopClient();
            // Clearing the SKU routes this load through the commodity-id lookup.
            if (skuWillBeChanged)
            {
                _themeCommoditySKUId = null;
            }

            ThemeShopItemDetail? item;
            if (_themeCommoditySKUId.HasValue)
            {
                item = await shopClient.GetDetailOrNullAsync(_themeCommoditySKUId.Value, BaseDirectory.Value);
            }
            else
            {
                item = await shopClient.GetDetailOrNullAsync(_themeCommodityId, BaseDirectory.Value);
            }
            // Only a successful load overwrites the remembered SKU. If a load with
            // skuWillBeChanged fails, the SKU stays null until a later load succeeds.
            if (item != null)
            {
                _themeCommoditySKUId = item.ThemeCommoditySKUId;
            }

            return item;
        }
    }

    /// <summary>
    /// Detail for a theme that ships with the app. It is never a free campaign, and it ignores
    /// skuWillBeChanged.
    /// </summary>
    public class BuiltinThemeShopDetail : ThemeShopDetailBase
    {
        private readonly ThemeId _themeId;

        public BuiltinThemeShopDetail(ThemeId themeId)
            : base(false) => _themeId = themeId;

        protected override Task<ThemeShopItemDetailBase?> GetItemDetailAsync(bool skuWillBeChanged)
        {
            // Completes at once with a detail built from the installed theme package, with no
            // network request.
            return Task.FromResult<ThemeShopItemDetailBase?>(new BuiltinThemeShopItemDetail(GarvivikApplication.Current.PackageManager.Themes[_themeId], BaseDirectory.Value));
        }
    }
}
