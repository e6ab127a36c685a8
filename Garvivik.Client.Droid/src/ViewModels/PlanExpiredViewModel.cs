/*
 * Drives the plan-expiration screen. Preparation reads the earlier plan's status from preferences,
 * where it is stored as a string, and deserializes it. It then resolves the plan that status
 * names, starts expiration guidance in PlanExpiration and fetches a continuous-plan commodity. If
 * no status is stored, it only sets IsNoNeedShow. The other methods pass the user's choices to
 * PlanExpiration, PlanGuidance or PlanActivation, and a downgrade keeps only the projects marked
 * for keeping in IntermediateProjectInfo.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared.Responses.Commerce;
using Garvivik.Shared;
using Garvivik.Shared.Serialization;
using Newtonsoft.Json.Linq;
using MessagePack;
using System;

namespace Garvivik.Client.Droid.ViewModels
{
    public class PlanExpiredViewModel : MessagePackViewModelBase<System.Reactive.Unit>
    {
        public Plan PreviousPlan { get; private set; } = GarvivikApplication.Current.Plans.Default;

        public Plan CurrentPlan { get; private set; } = GarvivikApplication.Current.Plans.Default;

        public PlanStatusResponse? PreviousPlanDetail { get; private set; }

        public PlanExpiration.CommodityInfo? ContinuousCommodity { get; private set; }

        /// <summary>
        /// True only when the earlier plan is Premium and the current plan is Basic.
        /// </summary>
        public bool IsBasic => PreviousPlan.Grade == Shared.PlanGrade.Premium && CurrentPlan.Grade == Shared.PlanGrade.Basic;

        public bool IsNoNeedShow { get; private set; }

        /// <summary>
        /// True when the stored status names either SmartPass service or gives SmartPass expiration
        /// as its reason. It is false while PreviousPlanDetail is null, because both
        /// null-conditional checks then fail.
        /// </summary>
        public bool IsSmartPassExpiration => PreviousPlanDetail?.AssignedService is PlanAssignedService.SmartPassDevice or PlanAssignedService.SmartPassOpenId || PreviousPlanDetail?.Reason == PlanAssignmentReason.SmartPassExpiration;

        readonly PlanExpiration _model = new PlanExpiration();

        readonly PlanGuidance _planGuidanceModel = new();

        /// <summary>
        /// GetCommodity fills this on first use, and it stays for the view model's life, keyed by
        /// commodity id.
        /// </summary>
        IDictionary<PlanCommodityId, PlanGuidance.CommodityInfo>? _commodities;

        public PlanExpiredViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        { }

        public Task InitializeAsync()
            => PrepareAsync(System.Reactive.Unit.Default);

        /// <summary>
        /// No state is saved, because preparation rereads everything from preferences and the
        /// user's plan status.
        /// </summary>
        protected override System.Reactive.Unit GetSerializableData()
            => System.Reactive.Unit.Default;

        protected override async Task PrepareCoreAsync(System.Reactive.Unit _)
        {
            CurrentPlan = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value;

            var prevPlanDetail = GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.PreviousPlanDetailForExpirationGuidance);
            // An absent or empty stored status means there is nothing to present. The method
            // returns before PreviousPlan, PreviousPlanDetail or ContinuousCommodity change.
            if (string.IsNullOrEmpty(prevPlanDetail))
            {
                IsNoNeedShow = true;

                return;
            }
            
            PreviousPlanDetail = Serializer.Deserialize<PlanStatusResponse>(prevPlanDetail);

            // An id with no matching plan throws here, so the screen is never built on the default
            // plan.
            if (!GarvivikApplication.Current.Plans.TryGetValue(PreviousPlanDetail.PlanId, out var previousPlan))
            {
                throw new Exception("前のプランを特定できなかったため，期限切れ画面を正しく出せません");
            }

            PreviousPlan = previousPlan;

            // Guidance starts only after PreviousPlan is resolved. EndExpirationGuidance and
            // BackgroundPlanOperation are the calls that end it.
            _model.StartExpirationGuidance(PreviousPlan, PreviousPlanDetail);

            var continuousResult = await _model.GetContinuousPlanCommodityAsync();
            ContinuousCommodity = continuousResult.Value;
        }

        /// <summary>
        /// The first call fetches all commodities and builds the dictionary, and later calls reuse
        /// it without fetching again. ToDictionary throws on duplicate commodity ids, and the
        /// indexer throws KeyNotFoundException for an id that is not present.
        /// </summary>
        public async Task<PlanGuidance.CommodityInfo> GetCommodity(PlanCommodityId id)
        {
            if (_commodities == null)
            {
                var result = await _planGuidanceModel.FetchCommoditiesAsync();
                _commodities = result.IsSucceeded ? result.Value.Commodities.ToDictionary(x => x.PlanCommodityId) : new Dictionary<PlanCommodityId, PlanGuidance.CommodityInfo>();
            }
            return _commodities[id];
        }

        /// <summary>
        /// Pairs a project with a flag that says whether to keep it. Keys 1 and 2 fix the
        /// MessagePack field numbers, and the parameterless constructor is marked obsolete-as-error
        /// so that only the serializer can use it.
        /// </summary>
        [MessagePackObject]
        public class IntermediateProjectInfo
        {
            [Key(1)]
            public ClientProjectId ProjectId { get; }

            [Key(2)]
            public bool ShouldBePreserved { get; }

            [Android.Runtime.Preserve]
            [Obsolete("シリアライザー専用です", true)]
            public IntermediateProjectInfo()
            { }

            public IntermediateProjectInfo(ClientProjectId projectId, bool shouldBePreserved = true)
                => (ProjectId, ShouldBePreserved) = (projectId, shouldBePreserved);
        }

        /// <summary>
        /// Runs the synchronous project count on a thread-pool thread so the caller can await it.
        /// </summary>
        public Task<ProjectInfo[]> GetAllProjectsWithCount()
            => Task.Run(() => _model.GetAllProjectsWithCount());

        public Task<OperationResult> DowngradeToFreeAsync()
            => _model.DowngradeToFreeAsync();

        /// <summary>
        /// For example, if three entries are passed and only the second is marked for keeping, the
        /// model receives a one-element id array.
        /// </summary>
        public Task<OperationResult> DowngradeToFreeWithRestrictProjectsAsync(IntermediateProjectInfo[] selectedProjects)
        {
            var projectIds = selectedProjects
                .Where(x => x.ShouldBePreserved)
                .Select(x => x.ProjectId)
                .ToArray();

            return _model.DowngradeToFreeWithRestrictProjectsAsync(projectIds);
        }

        public Task<OperationResult> DowngradeFromPremiumToBasicAsync(IntermediateProjectInfo[] selectedProjects)
        {
            var projectIds = selectedProjects
                .Where(x => x.ShouldBePreserved)
                .Select(x => x.ProjectId)
                .ToArray();

            return _model.DowngradePremiumToBasicAsync(projectIds);
        }
        
        public Task<OperationResult> DowngradeFromPremiumToBasicWithPurchaseAsync(IntermediateProjectInfo[] selectedProjects)
        {
            var projectIds = selectedProjects
                .Where(x => x.ShouldBePreserved)
                .Select(x => x.ProjectId)
                .ToArray();

            return _model.DowngradePremiumToBasicAsync(projectIds);
        }

        /// <summary>
        /// Uses the purchased commodity's plan id when one is given, and otherwise the current
        /// plan's id.
        /// </summary>
        public Task<string> GetPlanCancelSurveyPage(IPlanCommodityInfo? purchasedCommodity = null)
            => _model.GetPlanCancelSurveyPage(PreviousPlanDetail, purchasedCommodity?.PlanId ?? CurrentPlan.PlanId);

        public void EndExpirationGuidance()
            => _model.EndExpirationGuidance();
        
        public Task<OperationResult> PurchaseAsync(IPlanCommodityInfo info)
            => new PlanActivation().PurchaseAsync(info);
        
        public void BackgroundPlanOperation()
            => _model.EndExpirationGuidance();
    }
}
