/*
 * Checks that a to-do created on a second device reaches the first through the outbound sync run
 * on deactivation. Both devices come from one fixture app. Device A registers an account, and
 * device B is created from it and logs in with the same credentials. B then creates an inbox to-do
 * and sends it with a manual inbound sync. Every step runs after a Use call on the device it
 * belongs to, so the order of the Use calls decides which device each read or sync acts for.
 */
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class BackgroundSyncTests : IClassFixture<PlannerApp>
    {
        private readonly PlannerApp _deviceA;

        public BackgroundSyncTests(PlannerApp deviceA) => _deviceA = deviceA;

        /// <summary>
        /// The inbox id is read from the current user context at call time, so the same helper
        /// serves whichever device is in use. A new list is built and initialized on every call
        /// rather than reused.
        /// </summary>
        private static ProjectTaskList Inbox()
        {
            var list = new ProjectTaskList(GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxProjectId);
            list.Initialize();
            return list;
        }

        /// <summary>
        /// A to-do made and sent on device B is listed on device A after the sync that OnEnterBackgroundWorker runs when
        /// A goes to the background: the outbound OnDeactivate run, then the state update.
        /// </summary>
        [Fact]
        public async Task To_do_made_on_the_other_device_is_listed_after_the_sync_on_going_to_the_background()
        {
            _deviceA.Use();
            await new GarvivikApiClient(_deviceA.UserContext).UserAuthentication.RegisterAccountInfoAsync(
                new RegisterAccountInfoRequest { EmailAddress = "away@example.com", Password = new Password("secret1") });
            var deviceB = _deviceA.NewDevice();
            deviceB.Use();
            Assert.True((await deviceB.CreateUserCreation().LoginAsync("away@example.com", new Password("secret1"))).IsSucceeded);
            Assert.NotNull(Inbox().CreateTask("Buy milk", false));
            Assert.True(await new InboundSynchronizer().RunAsync(InboundSyncType.Manual));

            _deviceA.Use();
            // This first proves the task has not yet reached A, so the later Contains can only
            // pass because of the deactivation sync.
            Assert.DoesNotContain("Buy milk", Inbox().Items[Unit.Default].Select(x => x.Title));
            var received = await new OutboundSynchronizer().RunAsync(OutboundSyncType.OnDeactivate);
            // The exception text is passed as the failure message, so a failed run shows its
            // cause.
            Assert.True(received.IsSucceeded, received.Exception?.ToString());
            // The states are updated before the inbox is read again. The final check relies on
            // this second step as well as on the run.
            await received.UpdateStatesAsync();
            Assert.Contains("Buy milk", Inbox().Items[Unit.Default].Select(x => x.Title));
        }
    }
}
