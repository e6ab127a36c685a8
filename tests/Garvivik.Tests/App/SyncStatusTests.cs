/*
 * Seeds the shared user context with a plan status and a theme status that the server lacks. It
 * then runs a manual outbound sync and applies the result, after which the device's statuses must
 * match the server's. Built-in stamp set 1 must stay activated.
 */
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Commerce;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class SyncStatusTests : IClassFixture<PlannerApp>
    {
        [Fact]
        public async Task After_sync_the_plan_theme_and_stamp_set_statuses_are_the_servers_and_the_builtin_sets_stay()
        {
            // Statuses the device holds that the server does not: a premium plan and a theme.
            var user = GarvivikApplication.Current.UserContext;
            user.PlanStatus.UpdateWith(new[] { new PlanStatusResponse { PlanId = new PlanId(2), Reason = PlanAssignmentReason.AdHoc } });
            user.ThemeStatus.UpdateWith(new[] { new ThemeStatusResponse { ThemeId = new ThemeId(5), Name = "Forest", Status = ThemeStatus.Activated } });
            // The statuses are refreshed after the updates, and the assertion below confirms that
            // the seeded plan is in effect before syncing.
            user.PlanStatus.Refresh();
            user.ThemeStatus.Refresh();
            Assert.Equal(new PlanId(2), user.PlanStatus.CurrentPlan.Value.PlanId);

            // RunAsync only performs the sync; the returned states are applied to the user context
            // by UpdateStatesAsync.
            var result = await new OutboundSynchronizer().RunAsync(OutboundSyncType.Manual);
            Assert.True(result.IsSucceeded, result.Exception?.ToString());
            await result.UpdateStatesAsync();

            // The server's new user holds no paid plan or theme, and the built-in stamp set.
            Assert.Equal(Plan.DefaultPlanId, user.PlanStatus.CurrentPlan.Value.PlanId);
            // The theme must be gone from the statuses, not merely deactivated.
            Assert.False(user.ThemeStatus.Statuses.ContainsKey(new ThemeId(5)));
            Assert.Equal(StampSetStatus.Activated, user.StampSetStatus.Statuses[new StampSetId(1)].Status);
        }
    }
}
