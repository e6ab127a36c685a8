using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Requests.Synchronization;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Serialization;
using Garvivik.Shared.Serialization.Lz4;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Garvivik.Tests.Api
{
    /// <summary>
    /// GarvivikApiClient against the API server stand-in (stubs/GarvivikApi) on a free loopback port.
    /// </summary>
    public class GarvivikApiClientTests : IAsyncLifetime
    {
        private WebApplication _server;

        public async Task InitializeAsync()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            _server = GarvivikApi.ApiServer.Build(new[] { "--urls", $"http://127.0.0.1:{port}" });
            await _server.StartAsync();
            EndpointOnlyApplication.Install($"http://127.0.0.1:{port}/");
            GarvivikHttpClient.Initialize(() => new HttpClient());
        }

        public async Task DisposeAsync() => await _server.DisposeAsync();

        private static GarvivikApiClient For(UserId userId, UserClientResponse client)
            => new GarvivikApiClient(new AdHocUserAuthenticationProvider(userId, client.UserClientId, client.ClientAuthenticationToken));

        [Fact]
        public async Task ScheduleSentByOneClientReachesTheUsersOtherClientOnce()
        {
            var created = await new GarvivikApiClient().UserAuthentication.CreateUserAsync(new CreateUserRequest { DeviceType = DeviceTypes.Android });
            var first = For(created.User.UserId, created.UserClient);
            await first.UserAuthentication.RegisterAccountInfoAsync(new RegisterAccountInfoRequest { EmailAddress = "a@example.com", Password = new Password("secret1") });
            var login = await new GarvivikApiClient().UserAuthentication.LoginAsync(new LoginRequest { ScreenNameOrEmailAddress = "a@example.com", Password = new Password("secret1"), DeviceType = DeviceTypes.Android });
            var second = For(login.User.UserId, login.UserClient);

            // The first client sends a new schedule.
            var inbound = (await first.Sync.OpenInboundSessionAsync(new OpenInboundSessionRequest { SyncType = InboundSyncType.Manual }, CancellationToken.None)).SessionId;
            var ids = (await first.Sync.DemandIdsAsync(new DemandIdsRequest { SessionId = inbound, RequiredIdCount = 1 }, CancellationToken.None)).IssuedIds;
            var now = new JstClientDateTime(DateTimeOffset.Now);
            var pack = new SyncRequest
            {
                Schedules = new[]
                {
                    new ScheduleRequest
                    {
                        ScheduleId = new ScheduleId(ids[0]),
                        CalendarId = new RequestProperty<CalendarId>(created.Calendars[0].CalendarId),
                        Title = new RequestProperty<string>("Dentist"),
                        ClientCreatedAt = new RequestProperty<JstClientDateTime>(now),
                        ClientUpdatedAt = now,
                    },
                },
            };
            await first.Sync.SendRequestPackAsync(new SendRequestPackRequest { SessionId = inbound, Position = 0, Data = Lz4Helper.Compress(Serializer.Serialize(pack)) }, CancellationToken.None);
            await first.Sync.InvokeInboundSyncAsync(new InvokeInboundSyncRequest { SessionId = inbound, ClientJstNow = now }, CancellationToken.None);
            var progress = await first.Sync.PollInboundSyncProgressAsync(new PollInboundSyncProgressRequest { SessionId = inbound }, CancellationToken.None);
            Assert.Equal(InboundSyncStatus.Succeeded, progress.Status);

            // The second client receives it, and once it has confirmed, not again.
            var received = Assert.Single((await ReceiveAsync(second)).Schedules.Updated);
            Assert.Equal("Dentist", received.Title);
            Assert.Equal(new ScheduleId(ids[0]), received.ScheduleId);
            Assert.Empty((await ReceiveAsync(second)).Schedules.Updated);
        }

        [Fact]
        public async Task WrongPasswordComesBackAsInvalidAuth()
        {
            var created = await new GarvivikApiClient().UserAuthentication.CreateUserAsync(new CreateUserRequest { DeviceType = DeviceTypes.Android });
            await For(created.User.UserId, created.UserClient).UserAuthentication
                .RegisterAccountInfoAsync(new RegisterAccountInfoRequest { EmailAddress = "b@example.com", Password = new Password("secret1") });

            var error = await Assert.ThrowsAsync<GarvivikApiException>(() => new GarvivikApiClient().UserAuthentication
                .LoginAsync(new LoginRequest { ScreenNameOrEmailAddress = "b@example.com", Password = new Password("wrong1") }));
            Assert.Equal("InvalidAuth", error.ErrorCode);
        }

        private static async Task<SyncResponse> ReceiveAsync(GarvivikApiClient client)
        {
            var session = (await client.Sync.OpenOutboundSessionAsync(new OpenOutboundSessionRequest { SyncType = OutboundSyncType.Manual }, CancellationToken.None)).SessionId;
            var query = await client.Sync.QueryUpdatesAsync(new QueryUpdatesRequest { SessionId = session }, CancellationToken.None);
            Assert.Equal(1, query.PackCount);
            var data = (await client.Sync.ReceiveResponsePackAsync(new ReceiveResponsePackRequest { SessionId = session, Position = 0 }, CancellationToken.None)).Data;
            await client.Sync.CloseOutboundSessionAsync(new CloseOutboundSessionRequest { SessionId = session, IsClientSucceeded = true }, CancellationToken.None);
            return Serializer.Deserialize<SyncResponse>(Lz4Helper.DecompressToString(data));
        }

        /// <summary>
        /// GarvivikApiClient reads its endpoint from GarvivikApplication.Current; this answers that
        /// one member and nothing else.
        /// </summary>
        public class EndpointOnlyApplication : DispatchProxy
        {
            private string _endpoint;

            public static void Install(string endpoint)
            {
                var application = Create<IGarvivikApplication, EndpointOnlyApplication>();
                ((EndpointOnlyApplication)(object)application)._endpoint = endpoint;
                typeof(GarvivikApplication).GetProperty(nameof(GarvivikApplication.Current))!.SetValue(null, application);
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
                => targetMethod.Name == "get_" + nameof(IGarvivikApplication.ApiEndpoint) ? _endpoint
                    : targetMethod.Name == nameof(IDisposable.Dispose) ? null
                    : throw new NotSupportedException(targetMethod.Name);
        }
    }
}
