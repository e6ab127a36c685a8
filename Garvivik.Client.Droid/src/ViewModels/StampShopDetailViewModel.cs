/*
 * Backs a stamp shop detail screen whose model depends on how the stamp set was reached.
 * Parameters.Create picks one of three serializable IParameters types from a StampManagerItem, and
 * each type builds its own StampShopDetailBase. The parameters are the only saved view state:
 * preparing stores them, builds the model once, registers it for disposal, then loads its data
 * under the profiler. State, item, notifications and the purchase operation are read straight from
 * that model.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class StampShopDetailViewModel : MessagePackViewModelBase<StampShopDetailViewModel.SerializableData>
    {
        [MessagePackObject]
        public class SerializableData
        {
            /// <summary>
            /// Serialized through the Union attributes on IParameters, so the concrete parameter
            /// type survives a save and restore.
            /// </summary>
            [Key(0)] public IParameters Parameters { get; set; }
        }

        /// <summary>
        /// Created on the first preparation only and disposed along with the view model's
        /// Disposables.
        /// </summary>
        private StampShopDetailBase _model;
        private IParameters         _parameters;

        /// <summary>
        /// The union tags identify the concrete type in serialized data; changing a tag or its type
        /// breaks state that was already saved.
        /// </summary>
        [Union(0, typeof(BySKUId))]
        [Union(1, typeof(ByCommodityId))]
        [Union(2, typeof(Builtin))]
        public interface IParameters
        {
            StampSetCommodityId?     GetCommodityId();
            StampShopDetailBase GetModel();
        }

        public static class Parameters
        {
            public static IParameters Create(StampManagerItem item)
            {
                // Precedence: a SKU id plus a commodity id gives BySKUId, and a commodity id alone
                // gives ByCommodityId. Anything else, including a SKU id without a commodity id,
                // falls back to Builtin with the item's own Id.
                if (item.CommoditySKUId != null && item.CommodityId != null)
                    return new BySKUId(item.CommoditySKUId.Value, item.CommodityId.Value);

                if (item.CommodityId != null)
                    return new ByCommodityId(item.CommodityId.Value);

                return new Builtin(item.Id);
            }
        }

        [MessagePackObject()]
        public class BySKUId : IParameters
        {
            [Key(0)] public StampSetCommoditySKUId SKUId       { get; set; }
            [Key(1)] public StampSetCommodityId    CommodityId { get; set; }

            public BySKUId(StampSetCommoditySKUId skyId, StampSetCommodityId commodityId)
            {
                SKUId       = skyId;
                CommodityId = commodityId;
            }

            public StampSetCommodityId? GetCommodityId() => CommodityId;

            public StampShopDetailBase GetModel() => new StampShopDetail(SKUId, CommodityId);
        }

        [MessagePackObject()]
        public class ByCommodityId : IParameters
        {
            [Key(0)] public StampSetCommodityId CommodityId { get; set; }

            public ByCommodityId(StampSetCommodityId commodityId)
            {
                CommodityId = commodityId;
            }

            public StampSetCommodityId? GetCommodityId() => CommodityId;

            public StampShopDetailBase GetModel() => new StampShopDetail(CommodityId);
        }

        [MessagePackObject()]
        public class Builtin : IParameters
        {
            [Key(0)] public StampSetId StampSetId { get; set; }

            public Builtin(StampSetId commodityId)
            {
                StampSetId = commodityId;
            }

            /// <summary>
            /// Built-in sets have no commodity, so there is no commodity id to return.
            /// </summary>
            public StampSetCommodityId? GetCommodityId() => null;

            public StampShopDetailBase GetModel() => new BuiltinStampShopDetail(StampSetId);
        }

        public StampShopDetailViewModel(IViewStateLifecycle lifecycle) : base(lifecycle) { }

        public Task InitializeAsync(IParameters parameters) =>
            PrepareAsync(new SerializableData {Parameters = parameters});

        protected override SerializableData GetSerializableData()
        {
            if (_parameters == null)
                throw GetSaveStateBeforePreparedException();
            return new SerializableData {Parameters = _parameters};
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            _parameters = data.Parameters;
            // A repeated preparation keeps the existing model; only _parameters is replaced, so
            // the model stays built from the first parameters seen.
            if (_model == null)
                _model =  data.Parameters.GetModel().AddTo(Disposables);

            return ProfilerHelper.Run(() =>
            {
                // GetAll(false) runs on every preparation, including ones that reuse the existing
                // model.
                _model.GetAll(false);
            }, ProfilerSession);
        }

        public IReadOnlyReactiveProperty<StampShopDetailState> State => _model.State;
        public IReadOnlyReactiveProperty<StampShopItemDetailBase> Item => _model.Item;
        public IObservable<string> Notification => _model.Notification;        
        /// <summary>
        /// True only when an item is loaded and is not free; a missing item counts as free, so
        /// nothing requires purchase before loading.
        /// </summary>
        public bool RequirePurchase => !(Item.Value?.IsFreeItem ?? true);

        public Task PerformOperationAsync() =>
            Task.Run(() => _model?.PerformOperationAsync() ?? Task.CompletedTask);
    }
}
