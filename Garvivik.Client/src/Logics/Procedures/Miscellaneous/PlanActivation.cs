/*
 * Buys a plan through the commerce service and applies the plan statuses it returns to the user
 * context. If the resulting plan enables the project-count feature, every local project is
 * unrestricted. It then forces an outbound sync for the purchase, updates the preference storage
 * and user context from that sync, and resets the calendar. The steps run in this order, and an
 * exception at any step ends the call with a failure result.
 */
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Responses.Commerce;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class PlanActivation : ProcedureBase
    {
        public async Task<OperationResult> PurchaseAsync(IPlanCommodityInfo info)
        {
            try
            {
                // A missing product id throws inside the try, so it is caught by the general
                // handler and reported with the generic purchase-failure message.
                if (info.BillingProductId == null)
                {
                    throw new System.ArgumentException("BillingProductId が空だった", nameof(info));
                }

                PlanStatusResponse[] statuses = await GarvivikApplication.Current.CommerceService.ActivatePlanAsync(info.BillingProductId.Value, info.PlanCommodityId);
                // The statuses are applied and the context refreshed before CurrentPlan is read,
                // so the check below sees the newly bought plan.
                GarvivikApplication.Current.UserContext.PlanStatus.UpdateWith(statuses);
                GarvivikApplication.Current.UserContext.PlanStatus.Refresh();
                if (GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.NumberOfProjects))
                {
                    UnRestrictAllProjects();
                }

                // The sync is forced and typed as a plan purchase. Its results then update both
                // the preference storage and the user context, the two flags combined into one
                // mask.
                var result = await new OutboundSynchronizer(null).RunAsync(OutboundSyncType.PurchasePlan, forced: true);
                await result.UpdateStatesAsync(OutboundResultCategory.PreferenceStorage | OutboundResultCategory.UserContext);
                await GarvivikApplication.Current.Calendar.ResetAllAsync();

                return OperationResult.Success();
            }
            catch (Infrastructures.ClientCommerceException ex)
            {
                Logger.Error(ex);
                return OperationResult.Failure(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                return OperationResult.Failure("購入に失敗しました。通信環境を確認して再度お試しください。");
            }
        }

        /// <summary>
        /// Reads projects through a list repository and writes them through a separate
        /// transactional one. Every project gets the same timestamp, and all changes are committed
        /// together once the loop ends.
        /// </summary>
        void UnRestrictAllProjects()
        {
            var clock = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var projectListRepo = DbRepositories.ProjectList())
            using (var projectEditRepo = DbRepositories.ProjectEditWithTransaction())
            {
                foreach (var project in projectListRepo.GetProjects())
                {
                    // Clears only the Restricted bit and keeps the other attributes.
                    project.Attributes &= ~ProjectAttributes.Restricted;
                    project.ClientUpdatedAt = clock;
                    projectEditRepo.Update(project);
                }

                projectEditRepo.CompleteTransaction();
            }
        }
    }
}
