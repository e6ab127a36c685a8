/*
 * Backs the theme shop list screen. Unit is its saved state, so every prepare, including after a
 * restore, just refreshes everything from the model. The ThemeShop model is created on first
 * access, with disposal tied to this view model. The properties forward its values, and the
 * refresh and last-viewed updates run on the thread pool.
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
    public class ThemeShopViewModel : MessagePackViewModelBase<Unit>
    {
        /// <summary>
        /// Lazy creates the model on first read of Model. Its default thread-safe mode yields a
        /// single instance even when first reached from Task.Run threads.
        /// </summary>
        private readonly Lazy<ThemeShop> _lazyModel;

        private ThemeShop Model => _lazyModel.Value;

        public ThemeShopViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
            => _lazyModel = new Lazy<ThemeShop>(() => new ThemeShop().AddTo(Disposables));

        public Task InitializeAsync() => PrepareAsync(Unit.Default);

        protected override Unit GetSerializableData() => Unit.Default;

        public IReadOnlyReactiveProperty<ThemeShopState> State => Model.State;
        /// <summary>
        /// These list properties return the current snapshot, not a stream, so read them again
        /// after a refresh.
        /// </summary>
        public IReadOnlyList<ThemeShopReleaseOrderedItem> ReleaseOrderedItems => Model.ReleaseOrderedItems.Value;
        public IReadOnlyList<ThemeShopSalesOrderedItem> SalesOrderedItems => Model.SalesOrderedItems.Value;
        public IReadOnlyList<ThemeShopFreeItem> FreeItems => Model.FreeItems.Value;
        /// <summary>
        /// True whenever the current advertisement is anything other than the
        /// ThemeShopAdvertisement.Empty marker.
        /// </summary>
        public bool ShouldShowAdvertisement => Model.Advertisement.Value != ThemeShopAdvertisement.Empty;
        public IReadOnlyReactiveProperty<IThemeShopAdvertisement> Advertisement => Model.Advertisement;
        public IReadOnlyReactiveProperty<bool> HasNewPaidItem => Model.HasNewPaidItem;
        public IReadOnlyReactiveProperty<bool> HasNewFreeItem => Model.HasNewFreeItem;

        /// <summary>
        /// The first call here also creates the model, through the Lazy.
        /// </summary>
        protected override Task PrepareCoreAsync(Unit _) => ProfilerHelper.Run(() => Model.RefreshAll(), ProfilerSession);

        public Task RefreshAdvertisement() => Task.Run(() => Model.RefreshAdvertisement());

        public Task UpdatePaidItemLastViewedAt() => Task.Run(() => Model.UpdatePaidItemLastViewedAt());
        public Task UpdateFreeItemLastViewedAt() => Task.Run(() => Model.UpdateFreeItemLastViewedAt());
    }
}
