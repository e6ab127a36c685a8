// Stands in for the app's API server: the move from the v1 Android app (Migration/Android/V1ToV4).
// Invoke keeps the uploaded v1 data (the client's preferences and its zipped databases) and makes
// the v4 user the move ends with, as a new user is made; the session then reads as completed and
// its result is that user's login and full sync. Error reports and inquiries are stored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Migration.Android;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Migration.Android;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Serialization;
using Garvivik.Shared.Serialization.Lz4;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;

namespace GarvivikApi
{
    public static class MigrationApi
    {
        private const string Kind = "V1ToV4Migration";

        /// <summary>One invoked move, kept in the store as received: its session, the user's client and the v1 data.</summary>
        private class Session
        {
            public string SessionId { get; set; }
            public long UserClientId { get; set; }
            public Dictionary<string, object> SharedPreferences { get; set; }
            public byte[] Databases { get; set; }
        }

        public static void Map(WebApplication app, Store store, ShippedData data)
        {
            Session Find(string id) => store.Received.Where(x => x.Kind == Kind)
                .Select(x => JsonConvert.DeserializeObject<Session>(x.Content)).FirstOrDefault(x => x.SessionId == id)
                ?? throw ApiServer.BadRequest("InvalidSession", "データ移行のセッションが見つかりません。");

            app.Post<AndroidV1ToV4MigrationPreparationRequest, AndroidV1ToV4MigrationPreparationResponse>(store, "Migration/Android/V1ToV4/Prepare", call =>
                new AndroidV1ToV4MigrationPreparationResponse { GuidePageUrl = call.Url("Static/Migration/index.html") });

            app.PostForm(store, "Migration/Android/V1ToV4/Invoke", call =>
            {
                var content = Serializer.Deserialize<AndroidV1ToV4MigrationInvokeContent>(call.Request["content"].ToString());
                var databases = call.Request.Files["databases"] ?? throw ApiServer.BadRequest("InvalidRequest", "データベースがありません。");
                using var bytes = new MemoryStream();
                databases.CopyTo(bytes);
                var c = content?.Client ?? throw ApiServer.BadRequest("InvalidRequest", "クライアント情報がありません。");
                var created = UserApi.NewUser(store, c.DeviceType, c.DeviceAttribute, c.DeviceName, c.OS, c.OSVersion, c.AppVersion);
                var session = new Session
                {
                    SessionId = Store.NewToken(), UserClientId = UserClientId.UnsafeGetValue(created.UserClient.UserClientId),
                    SharedPreferences = content.SharedPreferences, Databases = bytes.ToArray(),
                };
                store.Record(Kind, UserId.UnsafeGetValue(created.User.UserId), JsonConvert.SerializeObject(session));
                return new AndroidV1ToV4MigrationInvokeResponse { SessionId = session.SessionId };
            });

            // The work is done when Invoke returns.
            app.Post<AndroidV1ToV4MigrationPollingRequest, AndroidV1ToV4MigrationPollingResponse>(store, "Migration/Android/V1ToV4/PollStatus", call =>
            {
                Find(call.Request.SessionId);
                return new AndroidV1ToV4MigrationPollingResponse { Status = AndroidV1ToV4MigrationServerStatus.Completed };
            });

            app.Post<AndroidV1ToV4MigrationGetResultRequest, AndroidV1ToV4MigrationGetResultResponse>(store, "Migration/Android/V1ToV4/GetResult", call =>
            {
                var client = store.Clients.First(x => x.UserClientId == Find(call.Request.SessionId).UserClientId);
                var content = new AndroidV1ToV4MigrationGetResultContent
                {
                    Login = new LoginResponse { User = UserApi.ToResponse(store.FindUser(client.UserId)), UserClient = UserApi.ToResponse(client) },
                    Sync = SyncApi.BuildResponse(store, data, client, true, default, out _),
                    AnnouncementEnabled = DefaultValues.UserClientPreference.AnnouncementEnabled,
                    CalendarBandSize = DefaultValues.UserClientPreference.CalendarBandSize,
                    UnuploadedAttachmentFileSets = Array.Empty<AndroidV1ToV4MigrationUnuploadedAttachmentFileSetResponse>(),
                };
                return new AndroidV1ToV4MigrationGetResultResponse { Content = Lz4Helper.Compress(Serializer.Serialize(content)) };
            });

            // The v1 preferences' e-mail address, when a mail setting holds one.
            app.Post<AndroidV1ToV4MigrationGetEmailAddressRequest, AndroidV1ToV4MigrationGetEmailAddressResponse>(store, "Migration/Android/V1ToV4/GetEmailAddress", call =>
                new AndroidV1ToV4MigrationGetEmailAddressResponse
                {
                    EmailAddress = Find(call.Request.SessionId).SharedPreferences?
                        .Where(x => x.Key.Contains("mail", StringComparison.OrdinalIgnoreCase))
                        .Select(x => x.Value as string).FirstOrDefault(x => MailAddress.TryCreate(x, out var m) && m.Address == x),
                });

            app.Post<AndroidV1ToV4MigrationErrorRequest, AndroidV1ToV4MigrationErrorResponse>(store, "Migration/Android/V1ToV4/ReportError", call =>
            {
                var json = Lz4Helper.DecompressToString(call.Request.Content);
                store.Record(Kind + ":Error", IdOf(Serializer.Deserialize<AndroidV1ToV4MigrationErrorContent>(json).UserId), json);
                return new AndroidV1ToV4MigrationErrorResponse();
            });

            app.Post<AndroidV1ToV4MigrationInquiryRequest, AndroidV1ToV4MigrationInquiryResponse>(store, "Migration/Android/V1ToV4/MakeInquiry", call =>
            {
                store.Record(Kind + ":Inquiry", IdOf(call.Request.UserId), Serializer.Serialize(call.Request));
                return new AndroidV1ToV4MigrationInquiryResponse();
            });
        }

        private static long? IdOf(UserId? id) => id is { } x ? UserId.UnsafeGetValue(x) : null;
    }
}
