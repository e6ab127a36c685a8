/*
 * Prepares the detail view for an expired plan from the earlier plan's id. It reads the current
 * plan from the user's plan status, looks the earlier plan up by id, and fetches the
 * continuous-plan commodity from PlanExpiration.
 */
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public class PlanExpiredDetailViewModel : MessagePackViewModelBase<PlanId>
    {
        public Plan PreviousPlan { get; private set; } = GarvivikApplication.Current.Plans.Default;

        public Plan CurrentPlan { get; private set; } = GarvivikApplication.Current.Plans.Default;

        public PlanExpiration.CommodityInfo? ContinuousCommodity { get; private set; }

        public PlanExpiredDetailViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        { }

        readonly PlanExpiration _model = new PlanExpiration();

        public Task InitializeAsync(PlanId previousId)
            => PrepareAsync(previousId);

        /// <summary>
        /// Persists the earlier plan's id, which matches the argument that preparation takes.
        /// </summary>
        protected override PlanId GetSerializableData()
            => PreviousPlan.PlanId;

        /// <summary>
        /// Until this runs, both plan properties hold the application's default plan and
        /// ContinuousCommodity is null.
        /// </summary>
        protected override async Task PrepareCoreAsync(PlanId previousId)
        {
            CurrentPlan = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value;
            PreviousPlan = GarvivikApplication.Current.Plans[previousId];
            var continuousResult = await _model.GetContinuousPlanCommodityAsync();
            ContinuousCommodity = continuousResult.Value;
        }
    }
}
