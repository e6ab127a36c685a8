/*
 * Checks how the app reacts to the theme statuses the server reports, and that a theme applied by
 * the shop is queued for the next sync. ServerSays puts one status entry for the Forest theme into
 * the user context and refreshes it. The first test reads the current theme and the
 * expired-notification flag after each status. The second test records the applied theme in
 * settings and inspects the user-client preference requests before and after a sync.
 */
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Commerce;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class ThemeTests : IClassFixture<PlannerApp>
    {
        /// <summary>
        /// Theme id used in both tests. It is loaded as a package with isBuiltin false.
        /// </summary>
        private static readonly ThemeId Forest = new ThemeId(5);

        /// <summary>The user's theme statuses as the server reports them, stored and re-read by the app.</summary>
        private static void ServerSays(ThemeStatus status)
        {
            var user = GarvivikApplication.Current.UserContext;
            // Each call sends a one-entry list, and Refresh follows so the tests read the new
            // status.
            user.ThemeStatus.UpdateWith(new[] { new ThemeStatusResponse { ThemeId = Forest, Name = "Forest", Reason = ThemeAssignmentReason.AdHoc, Status = status } });
            user.ThemeStatus.Refresh();
        }

        [Fact]
        public void Theme_in_use_stays_while_activated_and_falls_back_to_the_system_theme_once_expired()
        {
            var app = GarvivikApplication.Current;
            // As the theme shop applies a theme the user holds: status recorded, package loaded, theme set.
            ServerSays(ThemeStatus.Activated);
            app.Theme.SetTheme((PlannerApp.Theme)app.PackageManager.Load(new PlannerApp.Theme(Forest, isBuiltin: false)));

            // Reporting Activated again after the theme is set shows that a repeated status keeps
            // it as the current theme.
            ServerSays(ThemeStatus.Activated);
            Assert.Equal(Forest, app.Theme.Current.Id);
            // GetBoolean returns a nullable value, and it must still be null while the theme is
            // active.
            Assert.Null(app.PreferencesStorage.GetBoolean(PreferencesStorage.Key.ThemeExpiredNotification));

            ServerSays(ThemeStatus.Expired);
            Assert.Equal(app.Theme.System.Id, app.Theme.Current.Id);
            Assert.True(app.PreferencesStorage.GetBoolean(PreferencesStorage.Key.ThemeExpiredNotification));
        }

        /// <summary>The theme the shop applies is sent with the next sync, which marks it sent.</summary>
        [Fact]
        public async Task Applied_theme_is_sent_with_the_next_sync()
        {
            var app = GarvivikApplication.Current;
            // This first sync sends anything already pending, so that Single below sees only the
            // theme written next.
            Assert.True(await new InboundSynchronizer().RunAsync(InboundSyncType.Manual));
            using (var repo = DbRepositories.SettingsWithTransaction())
            {
                // The applied theme is stored for this user client with the clock's current client
                // time, in a transaction that is then completed.
                repo.UpdateApplyingTheme(app.UserContext.UserClientId, Forest, app.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }

            using (var repo = DbRepositories.InboundSync())
                Assert.Equal(Forest, new UserClientPreferenceRequestCollector(repo).CollectRequestProviders(false).Single().CreateRequestOrNull().ThemeId.Value);
            Assert.True(await new InboundSynchronizer().RunAsync(InboundSyncType.Manual));
            using (var repo = DbRepositories.InboundSync())
                Assert.Empty(new UserClientPreferenceRequestCollector(repo).CollectRequestProviders(false));
        }
    }
}
