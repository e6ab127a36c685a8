// Stands in for the app's API server: the Application area (master data and announcement from
// the files it ships, generic alerts, server directives, error and problem reports, inquiries,
// log and data uploads, which are all stored) and the static files and web pages the client opens;
// also the operator's request that queues a server directive for a user's clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;

namespace GarvivikApi
{
    /// <summary>One generic alert the server can show (Data/alerts.json).</summary>
    public class AlertEntry
    {
        public int? Id { get; set; }
        public string Token { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }

    public static class ApplicationApi
    {
        public static void Map(WebApplication app, Store store, ShippedData data)
        {
            app.Post<GetMasterDataRequest, MasterDataResponse>(store, "Application/GetMasterData", call =>
                data.Read<MasterDataResponse>("master-data.json") ?? new MasterDataResponse());

            app.Post<GetAnnouncementRequest, GetAnnouncementResponse>(store, "Application/GetAnnouncement", call =>
                data.Read<GetAnnouncementResponse>("announcement.json") ?? GetAnnouncementResponse.None);

            app.Post<GetGenericAlertByIdRequest, GetGenericAlertByIdResponse>(store, "Application/GetGenericAlertById", call =>
            {
                var alert = Alerts(data).FirstOrDefault(x => x.Id is { } id && call.Request.AlertId.Equals(new GenericAlertId(id)))
                    ?? throw new ApiException(404, "NotFound", "お知らせが見つかりません。");
                return new GetGenericAlertByIdResponse { Title = alert.Title, Content = alert.Content };
            });

            app.Post<GetGenericAlertByTokenRequest, GetGenericAlertByTokenResponse>(store, "Application/GetGenericAlertByToken", call =>
            {
                var alert = Alerts(data).FirstOrDefault(x => x.Token != null && call.Request.AlertToken.Equals(new GenericAlertToken(x.Token)))
                    ?? throw new ApiException(404, "NotFound", "お知らせが見つかりません。");
                return new GetGenericAlertByTokenResponse { Title = alert.Title, Content = alert.Content };
            });

            // Directives waiting for the client go out in the response header (see ApiServer).
            app.Post<PleaseDirectionRequest, PleaseDirectionResponse>(store, "Application/PleaseDirection", call =>
            {
                call.RequireClient();
                return new PleaseDirectionResponse();
            });

            // The operator's request (not the app's): the body, one directive as the app parses it
            // ("GenericNotification Warning <base64 text>"), is queued for every client of the user
            // named by ?user= (its id or e-mail address). The server listens on 127.0.0.1 only.
            app.MapPost("/Operator/Directive", async (HttpContext http, string user) =>
            {
                string directive;
                using (var reader = new StreamReader(http.Request.Body, System.Text.Encoding.UTF8))
                    directive = (await reader.ReadToEndAsync()).Trim();
                lock (store)
                {
                    var target = store.Users.FirstOrDefault(x => x.UserId.ToString() == user || x.EmailAddress == user);
                    if (target == null || directive.Length == 0) return Results.NotFound();
                    var clients = store.Clients.Where(x => x.UserId == target.UserId && !x.Revoked).ToList();
                    clients.ForEach(x => x.PendingDirectives.Add(directive));
                    store.Save();
                    return Results.Text($"queued for {clients.Count} client(s)\n");
                }
            });

            app.Post<ReportErrorsRequest, ReportErrorsResponse>(store, "Application/ReportErrors", call =>
            {
                var ids = (call.Request.ErrorReports ?? Array.Empty<ErrorReport>()).Select(report =>
                {
                    store.Record("ErrorReport", call.Client?.UserId ?? report.UserId, Serializer.Serialize(report));
                    return store.Received[^1].Id;
                }).ToArray();
                return new ReportErrorsResponse { ErrorReportIds = ids };
            });

            app.Post<ReportProblemRequest, ReportProblemResponse>(store, "Application/ReportProblem", call =>
            {
                store.Record("ProblemReport", call.Client?.UserId, Serializer.Serialize(call.Request));
                return new ReportProblemResponse();
            });

            app.Post<InquireRequest, InquireResponse>(store, "Application/Inquire", call =>
            {
                store.Record("Inquiry", call.Client?.UserId, Serializer.Serialize(call.Request));
                return new InquireResponse { Message = $"お問い合わせを受け付けました。(受付番号 {store.Received[^1].Id})" };
            });

            app.PostForm(store, "Application/InquireWithArchive", call =>
            {
                store.Record("Inquiry", call.Client?.UserId, FormText(call.Request));
                return new InquireResponse { Message = $"お問い合わせを受け付けました。(受付番号 {store.Received[^1].Id})" };
            });

            app.Post<UploadLogsRequest, UploadLogsResponse>(store, "Application/UploadLogs", call =>
            {
                store.Record("Log", call.Client?.UserId, Serializer.Serialize(call.Request));
                return new UploadLogsResponse();
            });

            app.PostForm(store, "Application/UploadData", call =>
            {
                store.Record("Data", call.RequireClient().UserId, FormText(call.Request));
                return new UploadDataResponse();
            });

            app.Post<GetPlanCancelSurveyPageRequest, GetPlanCancelSurveyPageResponse>(store, "Application/GetPlanCancelSurveyPage", call =>
            {
                var r = call.Request;
                return new GetPlanCancelSurveyPageResponse
                {
                    Location = call.Url($"Pages/PlanCancelSurvey?from={PlanId.UnsafeGetValue(r.FromPlanId)}&to={PlanId.UnsafeGetValue(r.ToPlanId)}"),
                };
            });

            // A survey answer is stored like an inquiry.
            app.MapGet("/Pages/PlanCancelSurvey", (HttpContext http) => Results.Content(
                "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>アンケート</title></head><body>" +
                "<form method=\"post\"><p>解約の理由をお聞かせください。</p><textarea name=\"answer\"></textarea>" +
                "<button type=\"submit\">送信</button></form></body></html>", "text/html; charset=utf-8"));
            app.MapPost("/Pages/PlanCancelSurvey", async (HttpContext http) =>
            {
                var form = await http.Request.ReadFormAsync();
                lock (store)
                {
                    store.Record("PlanCancelSurvey", null, http.Request.QueryString + " " + FormText(form));
                    store.Save();
                }
                return Results.Content("<!DOCTYPE html><html><body><p>ありがとうございました。</p></body></html>", "text/html; charset=utf-8");
            });

            // The static assets endpoint (update check, guidance pages) is served from Data/Static.
            var contentTypes = new FileExtensionContentTypeProvider();
            app.MapGet("/Static/{**path}", (string path) =>
            {
                var bytes = data.Bytes(Path.Combine("Static", path ?? ""));
                if (bytes == null) return Results.NotFound();
                return Results.Bytes(bytes, contentTypes.TryGetContentType(path, out var type) ? type : "application/octet-stream");
            });
        }

        private static IEnumerable<AlertEntry> Alerts(ShippedData data)
            => data.Read<AlertEntry[]>("alerts.json") ?? Array.Empty<AlertEntry>();

        /// <summary>A form as stored text: its fields, and each file with its bytes in base64.</summary>
        private static string FormText(IFormCollection form)
        {
            var fields = form.ToDictionary(x => x.Key, x => (object)x.Value.ToString());
            foreach (var file in form.Files)
            {
                using var stream = new MemoryStream();
                file.CopyTo(stream);
                fields["file:" + file.Name] = new { file.FileName, file.ContentType, Base64 = Convert.ToBase64String(stream.ToArray()) };
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(fields);
        }
    }
}
