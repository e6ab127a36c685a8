using System;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Tests.App;
using Xunit;

namespace Garvivik.Tests.Api
{
    /// <summary>
    /// The client's own sign-up, login and sync procedures against the API server stand-in,
    /// each device with its own database: device A is the fixture's app, signed up through UserCreation.
    /// </summary>
    [Collection(CurrentApplication.Name)]
    public class SyncTests : IClassFixture<PlannerApp>
    {
        private readonly PlannerApp _deviceA;

        public SyncTests(PlannerApp deviceA) => _deviceA = deviceA;

        private static void Ok(LogicResult result) => Assert.True(result.IsSucceeded, result.Exception?.ToString() ?? result.Message);

        private static ClientCalendarId TheCalendar()
        {
            using var calendars = (ICalendarRepository)GarvivikApplication.Current.Repositories.RepositoryFactory.CreateDbRepository(typeof(ICalendarRepository));
            return Assert.Single(calendars.GetCalendars()).CalendarId;
        }

        [Fact]
        public async Task Schedule_made_on_one_device_is_stored_on_the_users_other_device()
        {
            // Device A, signed up (storing the new user's calendar), registers an account.
            _deviceA.Use();
            await new GarvivikApiClient(_deviceA.UserContext).UserAuthentication.RegisterAccountInfoAsync(
                new RegisterAccountInfoRequest { EmailAddress = "a@example.com", Password = new Password("secret1") });

            // Device B logs in to it (the login's outbound sync stores the user's calendar there).
            var deviceB = _deviceA.NewDevice();
            deviceB.Use();
            Ok(await deviceB.CreateUserCreation().LoginAsync("a@example.com", new Password("secret1")));
            var calendarOfB = TheCalendar();

            // A writes a schedule into its own database and sends it.
            _deviceA.Use();
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var schedules = DbRepositories.CalendarScheduleWithTransaction())
            {
                schedules.Insert(new ScheduleData
                {
                    CalendarId = TheCalendar(), CreatorUserId = _deviceA.UserContext.UserId, Title = "Dentist",
                    StartsAt = new UserDateTime(2026, 12, 24, 10, 0), EndsAt = new UserDateTime(2026, 12, 24, 11, 0),
                    StampVisibility = true, ClientCreatedAt = now, ClientUpdatedAt = now,
                });
                schedules.CompleteTransaction();
            }
            Assert.True(await new InboundSynchronizer().RunAsync(InboundSyncType.Manual));

            // B receives it into its own database, under its own copy of the calendar.
            deviceB.Use();
            var outbound = await new OutboundSynchronizer().RunAsync(OutboundSyncType.Manual);
            Assert.True(outbound.IsSucceeded, outbound.Exception?.ToString());
            using (var schedules = DbRepositories.CalendarSchedule())
            {
                var received = Assert.Single(schedules.GetSchedules(new UserDate(2026, 12, 24), new UserDate(2026, 12, 24)));
                Assert.Equal("Dentist", received.Title);
                Assert.Equal(new UserDateTime(2026, 12, 24, 10, 0), received.StartsAt);
                Assert.Equal(calendarOfB, received.CalendarId);
            }
        }

        [Fact]
        public async Task Label_deleted_on_the_device_stays_one_row_after_a_full_sync()
        {
            // Device A makes a label and sends it, then deletes it and sends the deletion.
            _deviceA.Use();
            var edit = new CalendarLabelEdit(null);
            edit.Initialize();
            edit.CurrentName.Value = "Errands";
            var saved = edit.Save();
            Assert.True(saved.IsSucceeded, saved.Message);
            Assert.True(await new InboundSynchronizer().RunAsync(InboundSyncType.Manual));
            var deletion = new CalendarLabelEdit(saved.Data);
            deletion.Initialize();
            deletion.Delete();
            Assert.True(await new InboundSynchronizer().RunAsync(InboundSyncType.Manual));

            // A full sync hands the deleted label back: it updates the deleted row, adding none.
            var outbound = await new OutboundSynchronizer().RunAsync(OutboundSyncType.Manual, forced: true);
            Assert.True(outbound.IsSucceeded, outbound.Exception?.ToString());
            using var sync = DbRepositories.InboundSync();
            Assert.Single(sync.GetAllCalendarLabelDefinitionRealmObjects(), x => x.Name == "Errands");
        }

        [Fact]
        public async Task Wrong_password_comes_back_as_invalid_auth()
        {
            var created = await new GarvivikApiClient().UserAuthentication.CreateUserAsync(new CreateUserRequest { DeviceType = DeviceTypes.Android });
            await new GarvivikApiClient(new AdHocUserAuthenticationProvider(created.User.UserId, created.UserClient.UserClientId, created.UserClient.ClientAuthenticationToken))
                .UserAuthentication.RegisterAccountInfoAsync(new RegisterAccountInfoRequest { EmailAddress = "b@example.com", Password = new Password("secret1") });

            var error = await Assert.ThrowsAsync<GarvivikApiException>(() => new GarvivikApiClient().UserAuthentication
                .LoginAsync(new LoginRequest { ScreenNameOrEmailAddress = "b@example.com", Password = new Password("wrong1") }));
            Assert.Equal("InvalidAuth", error.ErrorCode);
        }
    }
}
