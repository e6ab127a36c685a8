/*
 * Prepares the data for a notice that the user's plan has changed. Given the earlier plan's id, it
 * looks that plan up, reads the user's current plan from the shared plan status, and asks
 * PlanExpiration for a continuous-plan commodity. Both plan properties hold the application's
 * default plan until preparation replaces them.
 */
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public class PlanChangingNoticeViewModel : MessagePackViewModelBase<PlanId>
    {
        public Plan PreviousPlan { get; private set; } = GarvivikApplication.Current.Plans.Default;

        public Plan CurrentPlan { get; private set; } = GarvivikApplication.Current.Plans.Default;

        public PlanExpiration.CommodityInfo? ContinuousCommodity { get; private set; }

        public PlanChangingNoticeViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        { }

        readonly PlanExpiration _model = new PlanExpiration();

        public Task InitializeAsync(PlanId id)
            => PrepareAsync(id);

        /// <summary>
        /// Saves only the earlier plan's id, which is the same PlanId type that preparation takes.
        /// </summary>
        protected override PlanId GetSerializableData()
            => PreviousPlan.PlanId;

        protected override async Task PrepareCoreAsync(PlanId id)
        {
            PreviousPlan = GarvivikApplication.Current.Plans[id];
            CurrentPlan = GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value;
            var continuousResult = await _model.GetContinuousPlanCommodityAsync();
            ContinuousCommodity = continuousResult.Value;
        }
    }
}
