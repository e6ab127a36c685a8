/*
 * Loads the plan-guidance bundle from PlanGuidance and exposes its plan statuses, commodities and
 * billing platforms. It also builds an encoded payload and buys plans through PlanActivation. The
 * result is stored even when the fetch fails, but the dictionaries are built only on success.
 * PlanStatuses, Endpoint, GetPayload and the dictionaries all assume a successful fetch.
 */
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Shared;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System;
using System.IO;
using Garvivik.Client.Droid.Infrastructures;

namespace Garvivik.Client.Droid.ViewModels
{
    public class PlanGuidanceViewModel : MessagePackViewModelBase<System.Reactive.Unit>
    {
        OperationResult<PlanGuidance.PlanGuidanceBundle>? _commodities;
        public OperationResult<PlanGuidance.PlanGuidanceBundle>? Commodities => _commodities;

        public IReadOnlyList<PlanGuidance.PlanStatusInfo> PlanStatuses => Commodities!.Value.PlanStatuses;
        /// <summary>
        /// Null until a successful preparation. ToDictionary throws if two entries share a key.
        /// </summary>
        public Dictionary<PlanCommodityId, PlanGuidance.CommodityInfo> PlanCommodities { get; private set; } = null!;
        public Dictionary<BillingPlatformId, PlanGuidance.BillingPlatformInfo> Platforms { get; private set; } = null!;
        public string Endpoint => Path.Combine(GarvivikApplication.Current.StaticAssetsEndpoint, Commodities!.Value.LocationFromEndpoint);
        readonly PlanGuidance _model = new PlanGuidance();

        public PlanGuidanceViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        { }

        public Task InitializeAsync()
            => PrepareAsync(System.Reactive.Unit.Default);

        protected override System.Reactive.Unit GetSerializableData()
            => System.Reactive.Unit.Default;

        protected override async Task PrepareCoreAsync(System.Reactive.Unit _)
        {
            _commodities = await _model.FetchCommoditiesAsync();
            // On failure both dictionaries keep their earlier values.
            if (!_commodities.IsSucceeded)
            {
                return;
            }

            PlanCommodities = _commodities.Value!.Commodities.ToDictionary(x => x.PlanCommodityId);
            Platforms = _commodities.Value.BillingPlatforms.ToDictionary(x => x.BillingPlatformId);
        }

        /// <summary>
        /// Builds one JSON property per commodity, named by its raw id, for example
        /// {"7":{"price":…,"isActivated":true}}. The JSON text is then URI-escaped, encoded as
        /// UTF-8, and the bytes are base64-encoded. JObject.Add throws if two commodities share an
        /// id.
        /// </summary>
        public string GetPayload()
        {
            var properties = Commodities!.Value.Commodities
                .Select(x => new JProperty(PlanCommodityId.UnsafeGetValue(x.PlanCommodityId).ToString(), new JObject(new JProperty("price", x.Price), new JProperty("isActivated", x.IsActivated))));
            var root = new JObject();
            foreach (var x in properties)
            {
                root.Add(x);
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(Uri.EscapeDataString(root.ToString())));
        }

        public Task<OperationResult> PurchasePlan(IPlanCommodityInfo selectedCommodity)
        {
            return new PlanActivation().PurchaseAsync(selectedCommodity);
        }
    }
}
