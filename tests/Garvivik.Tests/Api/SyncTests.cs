using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Logics.Procedures.User;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses.Synchronization;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Garvivik.Tests.Api
{
    /// <summary>
    /// The client's own sign-up, login and sync procedures against the API server stand-in
    /// (stubs/GarvivikApi) on a free loopback port, each device with its own database.
    /// </summary>
    [Collection(Garvivik.Tests.App.CurrentApplication.Name)]
    public class SyncTests : IAsyncLifetime
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), $"garvivik-sync-{Guid.NewGuid():N}");
        private WebApplication _server;
        private TestApplication _app;

        public async Task InitializeAsync()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            _server = GarvivikApi.ApiServer.Build(new[] { "--urls", $"http://127.0.0.1:{port}" });
            await _server.StartAsync();
            GarvivikHttpClient.Initialize(() => new HttpClient());
            _app = TestApplication.Install($"http://127.0.0.1:{port}/");
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
            if (Directory.Exists(_root)) Directory.Delete(_root, recursive: true);
        }

        private void UseNewDevice(string name) => _app.Use(new TestApplication.Device(Path.Combine(_root, name)));

        /// <summary>The app's sign-up/login procedures; keeps the credentials they hand the app.</summary>
        private class Account : UserCreation
        {
            public IUserAuthenticationProvider Provider { get; private set; }

            protected override void OnUserCreated(UserResponse userResponse, UserClientResponse userClientResponse)
                => Provider = new AdHocUserAuthenticationProvider(userResponse.UserId, userClientResponse.UserClientId, userClientResponse.ClientAuthenticationToken);
        }

        private static void Ok(LogicResult result) => Assert.True(result.IsSucceeded, result.Exception?.ToString() ?? result.Message);

        private static ClientCalendarId TheCalendar()
        {
            using var calendars = (ICalendarRepository)GarvivikApplication.Current.Repositories.RepositoryFactory.CreateDbRepository(typeof(ICalendarRepository));
            return Assert.Single(calendars.GetCalendars()).CalendarId;
        }

        [Fact]
        public async Task Schedule_made_on_one_device_is_stored_on_the_users_other_device()
        {
            // Device A signs up (storing the new user's calendar) and registers an account.
            UseNewDevice("a");
            var deviceA = _app.Current;
            var a = new Account();
            Ok(await a.CreateNewUserAsync());
            await new GarvivikApiClient(a.Provider).UserAuthentication.RegisterAccountInfoAsync(
                new RegisterAccountInfoRequest { EmailAddress = "a@example.com", Password = new Password("secret1") });

            // Device B logs in to it (the login's outbound sync stores the user's calendar there).
            UseNewDevice("b");
            var deviceB = _app.Current;
            var b = new Account();
            Ok(await b.LoginAsync("a@example.com", new Password("secret1")));
            var calendarOfB = TheCalendar();

            // A writes a schedule into its own database and sends it.
            _app.Use(deviceA);
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var schedules = DbRepositories.CalendarScheduleWithTransaction())
            {
                schedules.Insert(new ScheduleData
                {
                    CalendarId = TheCalendar(), CreatorUserId = a.Provider.GetUserAuthentication().UserId, Title = "Dentist",
                    StartsAt = new UserDateTime(2026, 12, 24, 10, 0), EndsAt = new UserDateTime(2026, 12, 24, 11, 0),
                    StampVisibility = true, ClientCreatedAt = now, ClientUpdatedAt = now,
                });
                schedules.CompleteTransaction();
            }
            Assert.True(await new InboundSynchronizer(a.Provider).RunAsync(InboundSyncType.Manual));

            // B receives it into its own database, under its own copy of the calendar.
            _app.Use(deviceB);
            var outbound = await new OutboundSynchronizer(b.Provider).RunAsync(OutboundSyncType.Manual);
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
