/*
 * Holds the state of one stamp shop item detail: loading its details, exposing them with a load
 * state, and running its purchase. The base class owns the state flow and asks subclasses only for
 * the detail object. State moves from Initial to Loading, then to Loaded or Offline, and from
 * Purchasing back to Loaded. StampShopDetail fetches by SKU or commodity id, and
 * BuiltinStampShopDetail fetches by stamp set id. A change of the user's plan triggers a reload
 * that discards any remembered SKU, and purchase failures are both returned and pushed to
 * Notification as message text.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public abstract class StampShopDetailBase : IDisposable
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        /// <summary>
        /// Created on first use, which happens only after a detail response arrives, so the temp
        /// subfolder is made then and shared by every detail this instance builds.
        /// </summary>
        internal readonly Lazy<DirectoryPath> BaseDirectory;
        private static readonly string _purchaseErrorMessage = "通信に失敗しました。通信環境を確認して" + Environment.NewLine + "再度お試しください。";
        private readonly ReactiveProperty<StampShopDetailState> _state = new ReactiveProperty<StampShopDetailState>(StampShopDetailState.Initial);
        private readonly ReactiveProperty<StampShopItemDetailBase> _item = new ReactiveProperty<StampShopItemDetailBase>();

        public IReadOnlyReactiveProperty<StampShopDetailState> State => _state;

        public IReadOnlyReactiveProperty<StampShopItemDetailBase> Item => _item;

        private readonly Subject<string> _notification = new Subject<string>();
        public IObservable<string> Notification => _notification;

        protected StampShopDetailBase()
        {
            // A plan change reloads with skuWillBeChanged true; the subscription is held in
            // _lifetimeDisposables and ends at Dispose.
            BaseDirectory = new Lazy<DirectoryPath>(() => GarvivikApplication.Current.Directories.Temp.ChildDirectory("StampShop").EnsureCreated());
            GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan
                .SkipLatestValueOnSubscribe()
                .Subscribe(_ => GetAll(skuWillBeChanged: true))
                .AddTo(_lifetimeDisposables);
        }

        public void Dispose()
        {
            _lifetimeDisposables.Dispose();
        }

        /// <summary>
        /// Starts the load without awaiting it; progress and results arrive only through State and
        /// Item.
        /// </summary>
        public void GetAll(bool skuWillBeChanged)
        {
            GetAllAsync(skuWillBeChanged).Forget();
        }

        private async Task GetAllAsync(bool skuWillBeChanged)
        {
            _state.Value = StampShopDetailState.Loading;
            // Item is cleared before the fetch so observers do not see the previous item alongside
            // the Loading state.
            _item.Value = null;
            var itemDetail = await GetItemDetailAsync(skuWillBeChanged);
            // Subclasses return null on any fetch failure, which is reported as Offline with no
            // item.
            if (itemDetail == null)
            {
                _state.Value = StampShopDetailState.Offline;
                return;
            }
            _item.Value = itemDetail;
            _state.Value = StampShopDetailState.Loaded;
            // Opening an item flagged as new marks the stamp shop notification category as
            // visited.
            if (itemDetail.IsNew)
            {
                GarvivikApplication.Current.UpdateNotification.MarkVisited(MasterNotificationFeedCategory.StampShop);
            }
        }

        /// <summary>
        /// With no loaded item it returns a failure at once, leaving State untouched and sending
        /// nothing to Notification.
        /// </summary>
        public async Task<IShopItemPurchaseResult> PerformOperationAsync()
        {
            StampShopItemDetailBase shopItem = this.Item.Value;
            if (shopItem == null)
            {
                return new ShopItemPurchaseFailureResult("商品が見つかりませんでした。");
            }
            try
            {
                _state.Value = StampShopDetailState.Purchasing;
                var result = await shopItem.PurchaseAndDownloadAsync();
                // Only failure reasons are pushed to Notification; a success result is returned
                // unchanged.
                switch (result)
                {
                    case ShopItemPurchaseFailureResult failureResult:
                        _notification.OnNext(failureResult.Reason);
                        break;
                    case ShopItemPurchaseSuccessResult _:
                        break;
                }
                return result;
            }
            catch (Exception e)
            {
                // An exception from the purchase is logged and turned into a failure carrying the
                // fixed connection-error message, so callers get a result instead of an exception.
                Logger.Error(e);
                var failureResult = new ShopItemPurchaseFailureResult(_purchaseErrorMessage);
                _notification.OnNext(failureResult.Reason);
                return failureResult;
            }
            finally
            {
                // Runs after success, failure and exception alike, so State does not stay at
                // Purchasing.
                _state.Value = StampShopDetailState.Loaded;
            }
        }

        protected abstract Task<StampShopItemDetailBase> GetItemDetailAsync(bool skuWillBeChanged);
    }

    public class StampShopDetail : StampShopDetailBase
    {
        /// <summary>
        /// Null means look up by commodity id; after each successful load it holds the SKU that the
        /// response reported.
        /// </summary>
        private StampSetCommoditySKUId? _skuId;
        private readonly StampSetCommodityId _commodityId;

        public StampShopDetail(StampSetCommoditySKUId skuId, StampSetCommodityId commodityId)
        {
            _skuId = skuId;
            _commodityId = commodityId;
        }

        public StampShopDetail(StampSetCommodityId commodityId)
        {
            _commodityId = commodityId;
        }

        /// <summary>
        /// Example: built with only a commodity id, the first load queries by that id and stores
        /// the returned SKU. A later GetAll(false) queries by that SKU, while a plan change calls
        /// GetAll(true), which clears the SKU and queries by commodity id again.
        /// </summary>
        protected override async Task<StampShopItemDetailBase> GetItemDetailAsync(bool skuWillBeChanged)
        {
            var c = new StampShopClient();
            if (skuWillBeChanged)
            {
                _skuId = null;
            }
            var response = _skuId != null
                ? await c.GetDetailOrNullAsync(_skuId.Value)
                : await c.GetDetailOrNullAsync(_commodityId);
            if (response == null)
            {
                return null;
            }
            _skuId = response.StampSetCommoditySKUId;
            return StampShopItemDetail.Create(response, BaseDirectory.Value);
        }
    }

    public class BuiltinStampShopDetail : StampShopDetailBase
    {
        private readonly StampSetId _stampSetId;

        public BuiltinStampShopDetail(StampSetId stampSetId)
        {
            _stampSetId = stampSetId;
        }

        /// <summary>
        /// skuWillBeChanged is ignored here; a built-in set is fetched by its stamp set id every
        /// time.
        /// </summary>
        protected override async Task<StampShopItemDetailBase> GetItemDetailAsync(bool skuWillBeChanged)
        {
            var c = new StampShopClient();
            var response = await c.GetBuiltinDetailOrNullAsync(_stampSetId);
            if (response == null)
            {
                return null;
            }
            return BuiltinStampShopItemDetail.Create(response, BaseDirectory.Value);
        }
    }
}
