/*
 * Backs the stamp shop list screen: a lazily created StampShop model supplies the state, the
 * release-ordered and sales-ordered items, the advertisement and the new-item flag, and
 * preparation refreshes it under the profiler. No view state is saved, because the serialized type
 * is Unit.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.ViewModels
{
    public class StampShopViewModel : MessagePackViewModelBase<Unit>
    {
        public StampShopViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // Lazy defers creating the model until a member first reads it and registers it with
            // Disposables at that moment, so disposal covers it only once it exists.
            _lazyModel = new Lazy<StampShop>(() =>
                new StampShop().AddTo(Disposables)
            );
        }

        public Task InitializeAsync() => PrepareAsync(default);

        protected override Unit GetSerializableData() => default;

        private readonly Lazy<StampShop> _lazyModel;
        private          StampShop       Model => _lazyModel.Value;

        public IReadOnlyReactiveProperty<StampShopState>             State                  => Model.State;
        /// <summary>
        /// Both item lists are read as the model's current values on each access, not as reactive
        /// properties.
        /// </summary>
        public IReadOnlyList<StampShopReleaseOrderedItem>            ReleaseOrderedItems    => Model.ReleaseOrderedItems.Value;
        public IReadOnlyList<StampShopSalesOrderedItem>              SalesOrderedItems      => Model.SalesOrderedItems.Value;
        /// <summary>
        /// Compares against the StampShopAdvertisement.Empty marker rather than null to decide
        /// whether there is an advertisement.
        /// </summary>
        public bool                                                  ShouldShowAdvertisement => Model.Advertisement.Value != StampShopAdvertisement.Empty;
        public IReadOnlyReactiveProperty<IStampShopAdvertisement>    Advertisement           => Model.Advertisement;
        public IReadOnlyReactiveProperty<bool>                       HasNewItem             => Model.HasNewItem;
        protected override Task PrepareCoreAsync(Unit a) =>
            ProfilerHelper.Run(() =>
            {
                Model.RefreshAll();
            }, ProfilerSession);

        /// <summary>
        /// Both actions run the model call through Task.Run so it starts off the caller's thread.
        /// </summary>
        public Task RefreshAdvertisement() => Task.Run(() => Model.RefreshAdvertisement());
        public Task UpdateItemLastViewedAt() => Task.Run(() => Model.UpdateItemLastViewedAt());
    }
}
