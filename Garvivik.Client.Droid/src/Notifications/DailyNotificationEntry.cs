/*
 * Builds the daily-summary notification for one calendar day: the public constructor gathers that
 * day's schedules and tasks, sorts them and fixes the title, up to the configured maximum of
 * heading/body lines, and an overflow suffix. TryCreateFrom decides whether an entry should exist
 * at all. The computed values are what Serialize stores, and the private constructor restores them
 * through Deserialize, so a restored entry is never rebuilt from calendar data. GetNotification
 * then renders the stored lines twice: once as a single collapsed text and once as inbox-style
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using AndroidX.Core.App;
using JetBrains.Annotations;
using MessagePack;
using Java.Util;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Notifications;
using Garvivik.Shared;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics;

namespace Garvivik.Client.Droid.Notifications
{
    public class DailyNotificationEntry
        : PlatformNotificationEntry
    {
        protected override AlarmType AlarmType => AlarmType.Daily;

        public override UserDate OriginDate { get; }

        public override NotificationChannelFactory ChannelFactory => NotificationChannelFactory.Daily;

        public override string Identifier { get; }

        public override UserDateTime RaiseAt { get; }

        private string Title { get; }

        private IReadOnlyList<(string heading, string body)> BodyLines { get; }

        private string Suffix { get; }

        public DailyNotificationEntry(CalendarDay day)
        {
            // The identifier depends only on the date, so every entry built for the same day gets
            // the same identifier.
            Identifier = $"Daily:{day.Date:yyyy-MM-dd}";
            // Throws when no reminder margin is set; TryCreateFrom returns nothing in that case,
            // so going through it avoids the throw.
            var margin = GarvivikApplication.Current.UserContext.DailyReminderPreference.MarginMinutes.Value ?? throw new InvalidOperationException();

            OriginDate = day.Date;
            RaiseAt = margin.ToRaisedAt(day.Date.ToUserDateTime(), true);

            // Schedules from a read-only calendar of holiday type are dropped, and tasks are
            // appended. A rule without MaxBodyLines is treated as having no line limit.
            var (events, maxBodyLines) = (
                events: ((IEnumerable<ICalendarItem>)day.Schedules.Where(x => !(x is ReadOnlySchedule { } r && r.GetCalendar().CalendarType == ReadOnlyCalendarType.Holiday))).Concat(day.Tasks).ToArray(),
                GarvivikApplication.Current.SystemNotifier.GetEntryRule(NotificationEntryRuleSource.Empty).MaxBodyLines ?? Int32.MaxValue
            );
            Array.Sort(events, SortComparers.CalendarItem);

            (string heading, string body) ToLine(string title, UserDateTime startsAt, bool isAllDay) =>
                (
                    heading: isAllDay ? "終日" : ((startsAt.Date == OriginDate ? startsAt : startsAt.Date.ToUserDateTime()).ToTimeString()),
                    body: String.IsNullOrEmpty(title) ? "(タイトルなし)" : title
                );

            (string heading, string body) Transform(ICalendarItem x) =>
                x switch
                {
                    ISchedule { } e => ToLine(e.Title, e.Term.StartsAt, e.IsAllday),
                    ITermedTask { } t => ToLine(t.Title, t.Term.StartsAt, t.IsAllday),
                    _ => default
                };

            // The wording switches between today and tomorrow depending on whether the computed
            // raise time lands on the same date as the day. The count is all events, including
            // those cut off by the line limit.
            Title = RaiseAt.Date.Equals(day.Date) ? $"今日の予定は{events.Length}件です。" : $"明日の予定は{events.Length}件です。";
            BodyLines = events.Take(maxBodyLines).Select(Transform).Where(x => x != default).ToArray();
            // The overflow is counted from events before the filter. For example, 7 events with a
            // limit of 5 gives 5 lines and a suffix for 2 more. With no limit, the difference is
            // negative and Suffix stays null.
            var suffixLength = events.Length - maxBodyLines;
            Suffix = suffixLength > 0 ? $" ...他{suffixLength}件" : null;
        }

        public static IEnumerable<DailyNotificationEntry> TryCreateFrom(CalendarDay day)
        {
            // Yields nothing when no margin is set. It also yields nothing when the day has
            // neither an IGarvivikSchedule or IExternalSchedule nor any task. Otherwise it yields
            // exactly one entry.
            if (GarvivikApplication.Current.UserContext.DailyReminderPreference.MarginMinutes.Value is null || !day.Schedules.Any(x => x is IGarvivikSchedule || x is IExternalSchedule) && !day.Tasks.Any())
            {
                return Array.Empty<DailyNotificationEntry>();
            }

            return new[] { new DailyNotificationEntry(day), };
        }

        /// <summary>
        /// Used only by Deserialize; it takes already-computed values so nothing depends on the
        /// current preferences or calendar.
        /// </summary>
        private DailyNotificationEntry(string identifier, UserDate originDate, UserDateTime raiseAt, string title, IReadOnlyList<(string heading, string body)> bodyLines, string suffix)
        {
            Identifier = identifier;
            OriginDate = originDate;
            RaiseAt = raiseAt;
            Title = title;
            BodyLines = bodyLines;
            Suffix = suffix;
        }

        public static DailyNotificationEntry Deserialize(byte[] serializedData)
        {
            var s = BundleSerializer.Deserialize<Serializable>(serializedData);
            return new DailyNotificationEntry(s.Identifier, s.OriginDate, s.RaiseAt, s.Title, s.BodyLines, s.Suffix);
        }

        public override global::Android.App.Notification GetNotification(NotificationCompat.Builder builder, Locale locale)
        {
            // Tapping the notification opens the calendar tab through BroadcastInvokerActivity,
            // with the transition intent's component pointed at BringToFrontTransit.
            var affordanceIntent = BroadcastInvokerActivity.GetActivityIntent(
                builder.MContext,
                OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar().ToIntent().SetComponent(new ComponentName(builder.MContext, Java.Lang.Class.FromType(typeof(BringToFrontTransit))))
            );
            var pendingIntent = PendingIntent.GetActivity(
                builder.MContext,
                affordanceIntent.GetHashCode(),
                affordanceIntent,
                PendingIntentFlags.UpdateCurrent
            );

            // Collapsed text: every styled line is followed by a space, so the lines run together
            // on one row.
            var body = BodyLines.Select(x => MakeStyledLine(x.heading, x.body)).Aggregate(
                new SpannableStringBuilder(),
                (sb, l) => { sb.Append(l).Append(' '); return sb; }
            );
            if (Suffix is string)
            {
                body.Append(Suffix);
                // Only the suffix characters, taken from the end of the builder, are bolded.
                body.SetSpan(new StyleSpan(TypefaceStyle.Bold), body.Length() - Suffix.Length, body.Length(), (SpanTypes)18);
            }

            // These are fresh copies of the lines for the inbox style, so appending the suffix
            // below does not affect the collapsed body.
            var lines = BodyLines.Select(l => MakeStyledLine(l.heading, l.body)).ToArray();
            var lastLine = lines.LastOrDefault();
            // With no body lines the suffix appears only in the collapsed text, not in the
            // expanded inbox view.
            if (lastLine is { } && Suffix is { })
            {
                lastLine.Append(Suffix);
                lastLine.SetSpan(new StyleSpan(TypefaceStyle.Bold), lastLine.Length() - Suffix.Length, lastLine.Length(), (SpanTypes)18);
            }
            return
                builder
                    .SetAutoCancel(true)
                    .SetSmallIcon(Resource.Drawable.ic_tag)
                    .SetContentTitle(Title)
                    .SetContentText(body)
                    .SetContentIntent(pendingIntent)
                    .SetWhen(RaiseAt.ToMilliseconds(locale))
                    .SetStyle(lines.Aggregate(new NotificationCompat.InboxStyle(builder), (s, l) => s.AddLine(l))).Build();
        }

        protected override byte[] Serialize()
        {
            var s = new Serializable
            {
                Identifier = Identifier,
                OriginDate = OriginDate,
                RaiseAt = RaiseAt,
                Title = Title,
                BodyLines = BodyLines,
                Suffix = Suffix,
            };
            return BundleSerializer.Serialize(s);
        }

        /// <summary>
        /// Bolds only the heading. For example, heading "10:00" and body "Meeting" give "10:00
        /// Meeting" with characters 0–5 bold. The heading must not be null.
        /// </summary>
        internal static SpannableStringBuilder MakeStyledLine(string heading, string body)
        {
            var l = new SpannableStringBuilder(heading + " " + body);
            l.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, heading.Length, (SpanTypes)18);
            return l;
        }

        /// <summary>
        /// The Key numbers are the MessagePack field ids for this type. The tuple element names of
        /// BodyLines are not part of the stored form.
        /// </summary>
        [MessagePackObject]
        public class Serializable
        {
            [Key(0)]
            public string Identifier { get; set; }

            [Key(1)]
            public UserDate OriginDate { get; set; }

            [Key(2)]
            public UserDateTime RaiseAt { get; set; }

            [Key(3)]
            public string Title { get; set; }

            [Key(4)]
            public IReadOnlyList<(string, string)> BodyLines { get; set; }

            [Key(5)]
            public string Suffix { get; set; }
        }
    }
}
