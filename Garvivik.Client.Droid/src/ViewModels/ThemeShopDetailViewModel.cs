/*
 * Backs a theme shop detail screen. The item to show is described by one of three IParameters
 * variants, chosen by Parameters.Create: SKU plus commodity id, commodity id only, or a built-in
 * theme id. The chosen variant builds the model. PrepareCoreAsync stores the parameters and
 * campaign flag, creates the model once with disposal tied to this view model, and loads its data
 * under the profiler. Only the parameters and flag are saved, and MessagePack union tags pick the
 * variant again on restore.
 */
using System.Threading.Tasks;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;
using Garvivik.Client.Droid.Diagnostics;
using System;
using Garvivik.Shared.Disposables;
using MessagePack;
using Garvivik.Client.Reactive;
using Garvivik.Client.Logics.Domains.Theme;

namespace Garvivik.Client.Droid.ViewModels
{
    public class ThemeShopDetailViewModel : MessagePackViewModelBase<ThemeShopDetailViewModel.SerializableData>
    {
        /// <summary>
        /// Null until the first PrepareCoreAsync. State, Item and Notification dereference it, so
        /// read them only after preparing.
        /// </summary>
        private ThemeShopDetailBase _model;
        private IParameters _parameters;
        private bool _isFreeCampaign;

        public IReadOnlyReactiveProperty<ThemeShopDetailState> State => _model.State;
        public IReadOnlyReactiveProperty<ThemeShopItemDetailBase> Item => _model.Item;
        public IObservable<string> Notification => _model.Notification;
        /// <summary>
        /// False while no item is loaded (Item.Value is null) or when the loaded item is free.
        /// </summary>
        public bool RequirePurchase => !(Item.Value?.IsFreeItem ?? true);

        public ThemeShopDetailViewModel(IViewStateLifecycle lifecycle) : base(lifecycle) { }

        public Task InitializeAsync(IParameters parameters, bool isFreeCampaign)
            => PrepareAsync(new SerializableData { Parameters = parameters, IsFreeCampaign = isFreeCampaign });

        protected override SerializableData GetSerializableData()
        {
            if (_parameters == null) throw GetSaveStateBeforePreparedException();

            return new SerializableData { Parameters = _parameters, IsFreeCampaign = _isFreeCampaign };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            _parameters = data.Parameters;
            _isFreeCampaign = data.IsFreeCampaign;

            // The model is built only on the first prepare. Later prepares reuse it even if the
            // new parameters differ, and only reload its data.
            if (_model == null)
            {
                _model = data.Parameters.GetModel(_isFreeCampaign).AddTo(Disposables);
            }

            // Passes false to GetAll and runs the load under ProfilerSession. The returned task
            // completes when the load does.
            return ProfilerHelper.Run(() => _model.GetAll(false), ProfilerSession);
        }

        /// <summary>
        /// Runs the purchase or operation on the thread pool rather than on the caller's thread.
        /// </summary>
        public Task<IShopItemPurchaseResult> PerformOperationAsync() => Task.Run(async () => await _model.PerformOperationAsync());

        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public IParameters Parameters { get; set; }
            [Key(1)]
            public bool IsFreeCampaign { get; set; }
        }

        public static class Parameters
        {
            public static IParameters Create(ThemeManagerItem item)
            {
                // Order decides the variant. Both ids give BySKUId, a commodity id alone gives
                // ByCommodityId, and anything else gives Builtin. For example, an item with an SKU
                // id but no commodity id becomes Builtin, using item.Id.
                if (item.CommoditySKUId.HasValue && item.CommodityId.HasValue) return new BySKUId(item.CommoditySKUId.Value, item.CommodityId.Value);
                if (item.CommodityId.HasValue) return new ByCommodityId(item.CommodityId.Value);
                return new Builtin(item.Id);
            }
        }

        [MessagePackObject]
        public class BySKUId : IParameters
        {
            [Key(0)]
            public ThemeCommoditySKUId SKUId { get; set; }
            [Key(1)]
            public ThemeCommodityId CommodityId { get; set; }

            public BySKUId(ThemeCommoditySKUId skyId, ThemeCommodityId commodityId)
            {
                SKUId = skyId;
                CommodityId = commodityId;
            }

            public ThemeCommodityId? GetCommodityId() => CommodityId;

            public ThemeShopDetailBase GetModel(bool isFreeCampaign) => new ThemeShopDetail(SKUId, CommodityId, isFreeCampaign);
        }

        [MessagePackObject]
        public class ByCommodityId : IParameters
        {
            [Key(0)]
            public ThemeCommodityId CommodityId { get; set; }

            public ByCommodityId(ThemeCommodityId commodityId) => CommodityId = commodityId;

            public ThemeCommodityId? GetCommodityId() => CommodityId;

            public ThemeShopDetailBase GetModel(bool isFreeCampaign) => new ThemeShopDetail(CommodityId, isFreeCampaign);
        }

        [MessagePackObject]
        public class Builtin : IParameters
        {
            [Key(0)]
            public ThemeId ThemeSetId { get; set; }

            public Builtin(ThemeId commodityId) => ThemeSetId = commodityId;

            /// <summary>
            /// Built-in themes carry no commodity id, so this is always null.
            /// </summary>
            public ThemeCommodityId? GetCommodityId() => null;

            /// <summary>
            /// The campaign flag is ignored for built-in themes.
            /// </summary>
            public ThemeShopDetailBase GetModel(bool isFreeCampaign) => new BuiltinThemeShopDetail(ThemeSetId);
        }

        /// <summary>
        /// The union tags are written into saved state to choose the concrete type on restore, so
        /// changing them breaks earlier saved data.
        /// </summary>
        [Union(0, typeof(BySKUId))]
        [Union(1, typeof(ByCommodityId))]
        [Union(2, typeof(Builtin))]
        public interface IParameters
        {
            ThemeCommodityId? GetCommodityId();
            ThemeShopDetailBase GetModel(bool isFreeCampaign);
        }
    }
}
