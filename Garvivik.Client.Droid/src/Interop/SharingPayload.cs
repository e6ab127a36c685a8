/*
 * Builds the content shared from a schedule: a title, a plain-text summary and image URIs for its
 * attachments. CreateAsync formats the term, title, location, memo and a closing app line. It also
 * downloads or reuses the attachment images and converts them to shareable content URIs. ToIntent
 * then turns the title and text into a send intent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ContentProviders;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Mio;
using Mio.Destructive;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Interop {
    public class SharingPayload {
        public string? Title { get; }
        [NotNull]
        public string Text { get; }
        [NotNull]
        public IReadOnlyList<Uri> ImageUris { get; }

        public SharingPayload(string? title, string text, IReadOnlyList<Uri>? imageUris = null) {
            Title = title;
            Text = text;
            // A null list becomes an empty array, so ImageUris is never null.
            ImageUris = imageUris ?? Array.Empty<Uri>();
        }

        public static async Task<SharingPayload> CreateAsync([NotNull] ISchedule schedule) {
            var scheduleTitle = schedule.Title;
            var textBuilder = new StringBuilder();
            var term = schedule.Term;
            var startsAt = term.StartsAt;
            var endsAt = term.EndsAt;
            // A same-day term shows the date once, followed by the all-day label or a start–end
            // time pair; any other term shows both dates.
            if (startsAt.Date == endsAt.Date) {
                textBuilder.Append(startsAt.Date.ToShortWithDayString());
                textBuilder.AppendLine(schedule.IsAllday ? " 終日" : $" {startsAt.ToTimeString()}〜{endsAt.ToTimeString()}");
            }
            else {
                textBuilder.AppendLine(schedule.IsAllday
                    ? $"{startsAt.Date.ToShortWithDayString()}～{endsAt.Date.ToShortWithDayString()} 終日"
                    : $"{startsAt.Date.ToShortWithDayString()} {startsAt.ToTimeString()}～{endsAt.Date.ToShortWithDayString()} {endsAt.ToTimeString()}");
            }
            textBuilder.AppendLine(schedule.Title);
            // The location and memo lines are written only when their values are non-empty.
            if (!string.IsNullOrEmpty(schedule.Location)) {
                textBuilder.AppendLine($"場所:{schedule.Location}");
            }
            if (!string.IsNullOrEmpty(schedule.Comment)) {
                textBuilder.AppendLine($"メモ:{schedule.Comment}");
            }

            textBuilder.AppendLine();
            textBuilder.AppendLine("Garvivik");
            textBuilder.Append("https://share.example/share");

            // Images are fetched concurrently. Null results, files that do not exist, and files
            // whose URI lookup throws are dropped; the last case is logged first. A schedule
            // without images yields null, which the constructor turns into an empty array.
            var imageUris = schedule.Images.Any() ? (await Task.WhenAll(schedule.Images.Select(x => GarvivikApplication.Current.AttachmentFileOperator.GetOrDownloadAsync(x.Id, DownloadingAttachmentFileType.LargeImage)))).WhereNotNull().Where(x => x.Exists()).Select(x => {
                try {
                    return FileProviderExtensions.GetUriForAttachment(Android.App.Application.Context, x);
                }
                catch (Exception e) {
                    Logger.Error(e, $"ファイル '{x.AsDestructive().FullName}' の URI 取得に失敗しました。");
                    return null;
                }
            }).WhereNotNull().ToArray() : null;

            return new SharingPayload(scheduleTitle, textBuilder.ToString(), imageUris);
        }

        public Intent ToIntent() {
            // NewTask lets the intent be started from a non-activity context such as the
            // application context.
            var sendIntent = new Intent(Intent.ActionSend)
                .AddFlags(ActivityFlags.NewTask)
                .SetType("text/plain");
            // An empty title or text adds no extra.
            if (!string.IsNullOrEmpty(Title)) {
                sendIntent.PutExtra(Intent.ExtraSubject, Title);
            }
            if (!string.IsNullOrEmpty(Text)) {
                sendIntent.PutExtra(Intent.ExtraText, Text);
            }
            return sendIntent;
        }
    }
}
