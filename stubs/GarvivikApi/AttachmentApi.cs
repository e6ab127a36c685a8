// Stands in for the app's API server: the Attachment area (upload and download URLs on this
// server, the uploaded bytes kept in the store, a monthly quota) and the Asset area (theme
// packages, stamps and shop images from Data/Assets, blank placeholders where art is missing).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Synchronization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GarvivikApi
{
    public static class AttachmentApi
    {
        /// <summary>Bytes a user may upload in a calendar month.</summary>
        public const long MonthlyQuota = 100L * 1024 * 1024;

        /// <summary>A 1x1 transparent PNG, sent where an image is missing.</summary>
        private static readonly byte[] _blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        /// <summary>
        /// A theme package holding only its metadata.json (type 2 = theme, metadata version 1, no images;
        /// colours fall back to the default theme), sent where a theme package is missing.
        /// </summary>
        private static byte[] PlaceholderThemePackage(long id)
        {
            using var buffer = new MemoryStream();
            using (var zip = new ZipArchive(buffer, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("metadata.json").Open()))
                writer.Write("{\"Type\":2,\"MetadataVersion\":1,\"Version\":1,\"Name\":\"Theme " + id + "\",\"Description\":\"\",\"Copyright\":\"\"," +
                    "\"ParentThemeId\":0,\"Palette\":{},\"Colors\":{},\"Dimensions\":{}}");
            return buffer.ToArray();
        }

        public static void Map(WebApplication app, Store store, ShippedData data)
        {
            // Download keys handed out by DemandDownload; they live as long as the server runs.
            var downloads = new Dictionary<string, (long FileId, DownloadingAttachmentFileType Type)>();

            app.Post<DemandUploadRequest, DemandUploadResponse>(store, "Attachment/DemandUpload", call =>
            {
                var client = call.RequireClient();
                var files = call.Request.UploadingFiles ?? Array.Empty<DemandUploadRequest.UploadingFile>();
                store.PendingUploads.RemoveAll(x => x.UserClientId == client.UserClientId);
                var quota = Quota(store, client.UserId);
                var wanted = files.Sum(x => FileSize.GetRawValue(x.FileSize));
                if (FileSize.GetRawValue(quota.UsedSizeInMonth) + wanted > MonthlyQuota)
                {
                    // The refused demand still opens the upload, with no file to take, so its completion
                    // notice (no files) is answered with the quota the client shows.
                    store.PendingUploads.Add(new PendingUpload { Key = Store.NewToken(), UserClientId = client.UserClientId, Index = -1 });
                    return new DemandUploadResponse { QuotaExceeded = true, Uploads = Array.Empty<DemandUploadResponse.FileUpload>() };
                }

                var uploads = files.Select((file, index) =>
                {
                    var pending = new PendingUpload
                    {
                        Key = Store.NewToken(), UserClientId = client.UserClientId, Index = index,
                        MimeType = file.MimeType, DeclaredSize = FileSize.GetRawValue(file.FileSize),
                    };
                    store.PendingUploads.Add(pending);
                    return new DemandUploadResponse.FileUpload { Index = index, UploadUri = call.Url("Attachment/Upload/" + pending.Key) };
                }).ToArray();
                return new DemandUploadResponse { Uploads = uploads };
            });

            // The client PUTs each file's bytes to the URL it was given (without its token).
            app.MapPut("/Attachment/Upload/{key}", async (HttpContext http, string key) =>
            {
                using var body = new MemoryStream();
                await http.Request.Body.CopyToAsync(body);
                lock (store)
                {
                    var pending = store.PendingUploads.FirstOrDefault(x => x.Key == key);
                    if (pending == null) return Results.NotFound();
                    if (body.Length > pending.DeclaredSize) return Results.BadRequest();
                    pending.Content = body.ToArray();
                    store.Save();
                }
                return Results.Ok();
            });

            app.Post<NotifyUploadCompletedRequest, NotifyUploadCompletedResponse>(store, "Attachment/NotifyUploadCompleted", call =>
            {
                var client = call.RequireClient();
                var pending = store.PendingUploads.Where(x => x.UserClientId == client.UserClientId).ToList();
                if (pending.Count == 0)
                    throw ApiServer.BadRequest("UploadNotStarted", "アップロードは開始されていません。");
                store.PendingUploads.RemoveAll(x => x.UserClientId == client.UserClientId);

                var results = (call.Request.UploadedFiles ?? Array.Empty<NotifyUploadCompletedRequest.UploadedFile>()).Select(file =>
                {
                    var upload = pending.FirstOrDefault(x => x.Index == file.Index);
                    if (upload?.Content == null)
                        return new NotifyUploadCompletedResponse.FileUploadResult
                        {
                            Index = file.Index,
                            Error = new ErrorResponse { ErrorType = ErrorResponseType.Domain, ErrorCode = "NotUploaded", ErrorMessage = "ファイルが届いていません。" },
                        };
                    var record = new FileRecord
                    {
                        AttachmentFileId = store.IssueIds(1), UserId = client.UserId, FileName = file.FileName,
                        MimeType = upload.MimeType, Content = upload.Content, UploadedAt = DateTimeOffset.UtcNow,
                    };
                    store.Files.Add(record);
                    return new NotifyUploadCompletedResponse.FileUploadResult
                    {
                        Index = file.Index, AttachmentFileId = new AttachmentFileId(record.AttachmentFileId), FileSize = record.Content.Length,
                    };
                }).ToArray();
                var quota = Quota(store, client.UserId);
                return new NotifyUploadCompletedResponse { Results = results, UsedSizeInMonth = quota.UsedSizeInMonth, QuotaSizeInMonth = quota.QuotaSizeInMonth };
            });

            app.Post<DemandDownloadRequest, DemandDownloadResponse>(store, "Attachment/DemandDownload", call =>
            {
                var userId = call.RequireClient().UserId;
                var fileId = AttachmentFileId.UnsafeGetValue(call.Request.AttachmentFileId);
                if (!store.Files.Any(x => x.AttachmentFileId == fileId && x.UserId == userId))
                    throw new ApiException(404, "NotFound", "添付ファイルが見つかりません。");
                var key = Store.NewToken();
                downloads[key] = (fileId, call.Request.FileType);
                return new DemandDownloadResponse { Uri = call.Url("Attachment/Download/" + key) };
            });

            // Both sizes are served from the original bytes; the client scales images itself.
            app.MapGet("/Attachment/Download/{key}", (string key) =>
            {
                lock (store)
                {
                    var file = downloads.TryGetValue(key, out var entry) ? store.Files.FirstOrDefault(x => x.AttachmentFileId == entry.FileId) : null;
                    return file == null ? Results.NotFound() : Results.Bytes(file.Content, file.MimeType ?? "application/octet-stream");
                }
            });

            app.MapGet("/Asset/Packages/Theme/{id:long}", (long id) =>
                Results.Bytes(data.Bytes(Path.Combine("Assets", "Themes", id + ".zip")) ?? PlaceholderThemePackage(id), "application/zip"));
            app.MapGet("/Asset/Stamps/{id:long}", (long id) =>
                Results.Bytes(data.Bytes(Path.Combine("Assets", "Stamps", id + ".png")) ?? _blankPng, "image/png"));
            app.MapGet("/Asset/StampSetTab/{id:long}", (long id) =>
                Results.Bytes(data.Bytes(Path.Combine("Assets", "StampSetTabs", id + ".png")) ?? _blankPng, "image/png"));
            app.MapGet("/Asset/Shop/{**path}", (string path) =>
            {
                var bytes = data.Bytes(Path.Combine("Assets", "Shop", path ?? ""));
                if (bytes != null) return Results.Bytes(bytes, "application/octet-stream");
                return path != null && path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? Results.Bytes(_blankPng, "image/png") : Results.NotFound();
            });
        }

        /// <summary>What the user has uploaded this month (JST) against the monthly quota.</summary>
        public static AttachmentQuotaResponse Quota(Store store, long userId)
        {
            var now = DateTimeOffset.UtcNow.ToOffset(TimeSpan.FromHours(9));
            var monthStart = new DateTimeOffset(now.Year, now.Month, 1, 0, 0, 0, now.Offset);
            var used = store.Files.Where(x => x.UserId == userId && x.UploadedAt >= monthStart).Sum(x => (long)x.Content.Length);
            return new AttachmentQuotaResponse
            {
                UsedSizeInMonth = new FileSize(used),
                QuotaSizeInMonth = new FileSize(MonthlyQuota),
                NextQuotaResetDate = UserApi.JstServer(monthStart.AddMonths(1)),
            };
        }
    }
}
