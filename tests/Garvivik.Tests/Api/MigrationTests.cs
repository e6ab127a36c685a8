/*
 * Runs the whole v1-to-v4 migration exchange from a fresh device: prepare, post the multipart
 * upload, poll the status, read the e-mail address, fetch the LZ4-compressed result, then write
 * that result into the local database the way the migrator does. The session id returned by the
 * invoke call links the later calls, so they must come after it. The login part of the result is
 * applied before the sync part, and the sync step is given the user id taken from that login
 * response. Both writes share one transaction that is completed only after both have run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Garvivik.Client;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Requests.Migration.Android;
using Garvivik.Shared.Responses.Migration.Android;
using Garvivik.Shared.Serialization;
using Garvivik.Shared.Serialization.Lz4;
using Garvivik.Tests.App;
using Xunit;

namespace Garvivik.Tests.Api
{
    /// <summary>The client's v1-to-v4 migration calls against the API server stand-in, the result applied on a new device as the migrator applies it.</summary>
    [Collection(CurrentApplication.Name)]
    public class MigrationTests : IClassFixture<PlannerApp>
    {
        private readonly PlannerApp _app;

        public MigrationTests(PlannerApp app) => _app = app;

        [Fact]
        public async Task Uploaded_v1_data_ends_in_a_new_user_with_its_inbox_calendar()
        {
            var device = _app.NewDevice();
            device.Use();
            var migration = new GarvivikApiClient().V1ToV4Migration;
            await migration.PrepareAsync(new AndroidV1ToV4MigrationPreparationRequest { DeviceAttribute = DeviceAttribute.Normal });
            var content = new AndroidV1ToV4MigrationInvokeContent
            {
                Client = new RenewClientRequest { DeviceType = DeviceTypes.Android, OS = "Android", AppVersion = "4.0.0" },
                SharedPreferences = new Dictionary<string, object> { ["mail_address"] = "v1@example.com", ["announcement"] = true },
            };
            // The upload is a multipart form with the serialized content under the name content
            // and a four-byte payload sent as the databases part with a file name. Only SessionId
            // is kept from the reply.
            var session = (await migration.InvokeAsync(new MultipartFormDataContent
            {
                { new StringContent(Serializer.Serialize(content)), "content" },
                { new ByteArrayContent(new byte[] { 0x50, 0x4b, 5, 6 }), "databases", "databases.zip" },
            })).SessionId;

            Assert.Equal(AndroidV1ToV4MigrationServerStatus.Completed, (await migration.PollStatusAsync(new AndroidV1ToV4MigrationPollingRequest { SessionId = session })).Status);
            Assert.Equal("v1@example.com", (await migration.GetEmailAddressAsync(new AndroidV1ToV4MigrationGetEmailAddressRequest { SessionId = session })).EmailAddress);
            // The result comes back as LZ4-compressed text. It is decompressed to a string and
            // then deserialized into its login and sync parts.
            var result = Serializer.Deserialize<AndroidV1ToV4MigrationGetResultContent>(Lz4Helper.DecompressToString(
                (await migration.GetResultAsync(new AndroidV1ToV4MigrationGetResultRequest { SessionId = session })).Content));

            // One migrator transaction covers both applies. CompleteTransaction is the last step,
            // so an exception in either apply skips it.
            using (var repository = DbRepositories.FromV1MigratorWithTransaction())
            {
                device.CreateUserCreation().ApplyLoginResponseToDatabase(result.Login, repository);
                OutboundSynchronizer.ApplySyncResponse(result.Sync, repository, result.Login.User.UserId, new OutboundSynchronizationResult());
                repository.CompleteTransaction();
            }
            // The check uses a repository newly created from the factory after the migrator's
            // transaction has been completed and disposed. Exactly one calendar must exist, and it
            // must carry the Inbox flag.
            using var calendars = (ICalendarRepository)GarvivikApplication.Current.Repositories.RepositoryFactory.CreateDbRepository(typeof(ICalendarRepository));
            Assert.True(Assert.Single(calendars.GetCalendars()).Attributes.HasFlag(CalendarAttributes.Inbox));
        }
    }
}
