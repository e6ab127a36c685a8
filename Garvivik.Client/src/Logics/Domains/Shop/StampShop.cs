/*
 * Loads and holds the stamp shop's state for observers: item lists in sales and release order, an
 * advertisement, a new-item flag and a loading state, each exposed read-only as a reactive
 * property. RefreshAll resets everything, fetches the item bundle through StampShopClient and then
 * the advertisement for that bundle's shop id. It then publishes the results, with Loaded set
 * last. A change of the user's plan triggers the same full reload. RefreshAdvertisement reuses the
 * shop id remembered by the last successful load, and UpdateItemLastViewedAt records a view time
 * in preferences.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Responses.Commerce;
using Mio;

namespace Garvivik.Client.Logics.Domains.Shop
{
    public class StampShop : IDisposable
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        /// <summary>
        /// The temp subfolder is created on first use, not at construction, and is shared by the
        /// item and advertisement downloads.
        /// </summary>
        internal readonly Lazy<DirectoryPath> BaseDirectory = new Lazy<DirectoryPath>(() => GarvivikApplication.Current
            .Directories.Temp
            .ChildDirectory("StampShop")
            .EnsureCreated());

        private readonly ReactiveProperty<StampShopState> _state =
            new ReactiveProperty<StampShopState>(StampShopState.Initial);

        private readonly ReactiveProperty<IReadOnlyList<StampShopSalesOrderedItem>> _salesOrderedItems =
            new ReactiveProperty<IReadOnlyList<StampShopSalesOrderedItem>>(Array.Empty<StampShopSalesOrderedItem>());

        private readonly ReactiveProperty<IReadOnlyList<StampShopReleaseOrderedItem>> _releaseOrderedItems =
            new ReactiveProperty<IReadOnlyList<StampShopReleaseOrderedItem>>(Array.Empty<StampShopReleaseOrderedItem>());

        private readonly ReactiveProperty<IStampShopAdvertisement> _advertisement =
            new ReactiveProperty<IStampShopAdvertisement>(StampShopAdvertisement.Empty);

        private readonly ReactiveProperty<bool> _hasNewItem =
            new ReactiveProperty<bool>();

        /// <summary>
        /// Set only after a bundle has loaded, so it is valid whenever the state is Loaded.
        /// </summary>
        private Shared.StampShopId _stampShopId;

        public StampShop()
        {
            // Reloads the whole shop whenever the current plan emits. The subscription lives in
            // _lifetimeDisposables, so Dispose ends it.
            GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan
                .SkipLatestValueOnSubscribe()
                .Subscribe(_ => RefreshAll())
                .AddTo(_lifetimeDisposables);
        }

        public IReadOnlyReactiveProperty<StampShopState> State => _state;

        public IReadOnlyReactiveProperty<IReadOnlyList<StampShopSalesOrderedItem>> SalesOrderedItems => _salesOrderedItems;

        public IReadOnlyReactiveProperty<IReadOnlyList<StampShopReleaseOrderedItem>> ReleaseOrderedItems => _releaseOrderedItems;

        public IReadOnlyReactiveProperty<IStampShopAdvertisement> Advertisement => _advertisement;

        public IReadOnlyReactiveProperty<bool> HasNewItem => _hasNewItem;

        public void Dispose()
        {
            _lifetimeDisposables.Dispose();
        }

        public void RefreshAll()
        {
            InternalRefreshAllAsync().Forget();
        }

        public void RefreshAdvertisement()
        {
            // Requires Loaded because that state guarantees _stampShopId came from a successful
            // load; in any other state the call does nothing.
            if (_state.Value != StampShopState.Loaded) return;

            InternalRefreshAdvertisementAsync().Forget();
        }

        public void UpdateItemLastViewedAt()
        {
            var clock = GarvivikApplication.Current.Clock;
            var storage = GarvivikApplication.Current.PreferencesStorage;

            // Stores the current client time as a string, then clears the new-item flag locally
            // without contacting the server.
            storage.Set(PreferencesStorage.Key.StampShopItemLastViewedAt,
                clock.Now().ClientDateTime.Serialize<string>());

            _hasNewItem.Value = false;
        }

        private async Task<Unit> InternalRefreshAllAsync()
        {
            var clientEdit = GarvivikApplication.Current.CreateUserClientEdit();

            // Renews the client before any state changes, so if renewal fails and throws, the
            // properties keep their previous values and the state never becomes Loading.
            var r1 = await clientEdit.RenewIfNeeded(default);
            r1.ThrowIfNotSucceeded();

            // Clears every property up front so observers never see stale items or an old
            // advertisement while the new load runs.
            _state.Value = StampShopState.Loading;
            _salesOrderedItems.Value = Array.Empty<StampShopSalesOrderedItem>();
            _releaseOrderedItems.Value = Array.Empty<StampShopReleaseOrderedItem>();
            _advertisement.Value = StampShopAdvertisement.Empty;
            _hasNewItem.Value = false;

            var client = new StampShopClient();
            var bundle = await client.GetItemsOrNullAsync(BaseDirectory.Value);

            // A missing bundle leaves the lists empty and the state Offline, and the advertisement
            // is not requested.
            if (bundle == null)
            {
                _state.Value = StampShopState.Offline;
                return Unit.Default;
            }

            _stampShopId = bundle.StampShopId;

            var ad = await client.GetAdvertisementOrNullAsync(bundle.StampShopId, BaseDirectory.Value);

            // Results are published only after both requests finish, and the state is set last.
            // Observers reacting to Loaded therefore already see the new items, flag and
            // advertisement.
            _salesOrderedItems.Value = bundle.SalesOrderedItems;
            _releaseOrderedItems.Value = bundle.ReleaseOrderedItems;
            _hasNewItem.Value = bundle.HasNewItem;
            _advertisement.Value = ad;
            _state.Value = StampShopState.Loaded;

            return Unit.Default;
        }

        private async Task<Unit> InternalRefreshAdvertisementAsync()
        {
            var client = new StampShopClient();
            // Uses the shop id stored by the last full load; the item lists and the state are left
            // unchanged.
            var ad = await client.GetAdvertisementOrNullAsync(_stampShopId, BaseDirectory.Value);
            _advertisement.Value = ad;

            return Unit.Default;
        }
    }
}
