/*
 * Represents one reminder notification for a calendar schedule, built either from a live ISchedule
 * and a reminder margin or from bytes stored earlier. The public constructor records when to raise
 * the reminder, which kind of schedule owns it and the ids needed to reopen it, plus a title and
 * up to three body lines. Serialize and Deserialize round-trip these fields through the
 * MessagePack Serializable class. GetNotification fills a supplied builder and attaches a tap
 * action that opens the owning schedule's detail screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Notifications;
using Garvivik.Shared;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using Schedule = Garvivik.Client.Logics.Domains.Calendar.Schedule;

namespace Garvivik.Client.Droid.Notifications
{
    public class ScheduleReminderNotificationEntry : ReminderNotificationEntry
    {
        protected override AlarmType AlarmType => AlarmType.ScheduleReminder;

        #region properties

        public override string Identifier { get; }

        public override UserDate OriginDate { get; }

        public override UserDateTime RaiseAt { get; }

        private string Title { get; }

        private IReadOnlyList<string> BodyLines { get; }

        private ReminderOwnerObjectType OwnerType { get; }

        private long OwnerId { get; }

        private RepeatOrder? OwnerRepeatOrder { get; }

        private ExternalCalendarType? OwnerCalendarType { get; }

        private string OwnerIdentifier { get; }

        #endregion

        /// <summary>
        /// Restores an entry field by field without re-checking anything; only Deserialize calls
        /// it.
        /// </summary>
        private ScheduleReminderNotificationEntry(
            string identifier,
            UserDate originDate,
            UserDateTime raiseAt,
            string title,
            IReadOnlyList<string> bodyLines,
            ReminderOwnerObjectType ownerType,
            long ownerId,
            RepeatOrder? ownerRepeatOrder,
            ExternalCalendarType? ownerCalendarType,
            string ownerIdentifier)
        {
            Identifier = identifier;
            OriginDate = originDate;
            RaiseAt = raiseAt;
            Title = title;
            BodyLines = bodyLines;
            OwnerType = ownerType;
            OwnerId = ownerId;
            OwnerRepeatOrder = ownerRepeatOrder;
            OwnerCalendarType = ownerCalendarType;
            OwnerIdentifier = ownerIdentifier;
        }

        public ScheduleReminderNotificationEntry([NotNull] ISchedule schedule, MarginMinutes marginMinutes)
        {
            // Joining the schedule key and the margin gives one identifier per schedule and
            // margin. Two margins on one schedule therefore become separate notifications, while
            // re-posting the same pair replaces the earlier one.
            Identifier = $"{schedule.GetKeyString()}:{marginMinutes}";

            OriginDate = schedule.Term.Dates.Start;
            RaiseAt = marginMinutes.ToRaisedAt(schedule.Term.StartsAt, schedule.IsAllday);

            // Only the owner fields that fit the schedule's kind are set, and the rest keep their
            // defaults. For example, an external schedule leaves OwnerId at 0 and a plain Schedule
            // leaves OwnerRepeatOrder null. CreateTransitionArgs later reads these fields back by
            // OwnerType.
            switch (schedule)
            {
                case Schedule s:
                    OwnerType = ReminderOwnerObjectType.Schedule;
                    OwnerId = ClientScheduleId.UnsafeGetValue(s.Id);
                    break;
                case RoutineScheduleItem item:
                    OwnerType = ReminderOwnerObjectType.RoutineSchedule;
                    OwnerId = ClientRoutineId.UnsafeGetValue(item.RoutineId);
                    OwnerRepeatOrder = item.RepeatOrder;
                    break;
                case AnomalySchedule item:
                    OwnerType = ReminderOwnerObjectType.AnomalySchedule;
                    OwnerId = ClientAnomalyRoutineId.UnsafeGetValue(item.AnomalyRoutineId);
                    OwnerRepeatOrder = item.RepeatOrder;
                    break;
                case IExternalSchedule item:
                    OwnerType = ReminderOwnerObjectType.ExternalSchedule;
                    OwnerCalendarType = item.Key.Type;
                    OwnerIdentifier = item.Key.Identifier;
                    break;
                default:
                    // Any other ISchedule implementation has no OwnerType, so construction throws
                    // rather than build an entry without an owner.
                    throw new NotSupportedException(schedule.GetType().FullName);
            }

            const string noTitle = "(タイトルなし)";

            Title = string.IsNullOrEmpty(schedule.Title) ? noTitle : schedule.Title;
            // The body lines are computed once here and kept, so later edits to the schedule do
            // not show in the notification. Take(3) keeps at most the first three lines.
            BodyLines = ReminderNotificationEntry.EnumerateBodyLines(schedule.Term.StartsAt, schedule.Term.EndsAt, schedule.IsAllday, schedule.Location, schedule.Comment).Take(3).ToArray();
        }

        /// <summary>
        /// 'new' hides the base class's static Deserialize. The bytes must come from this class's
        /// Serialize, since they are read with this Serializable layout.
        /// </summary>
        public static new ScheduleReminderNotificationEntry Deserialize(byte[] serializedData)
        {
            var serializable = BundleSerializer.Deserialize<Serializable>(serializedData);
            return new ScheduleReminderNotificationEntry(serializable.Identifier, serializable.OriginDate, serializable.RaiseAt, serializable.Title, serializable.BodyLines, serializable.OwnerType, serializable.OwnerId, serializable.OwnerRepeatOrder, serializable.OwnerCalendarType, serializable.OwnerIdentifier);
        }

        public override Notification GetNotification(NotificationCompat.Builder builder, Java.Util.Locale locale)
        {
            // This is null for an unknown OwnerType, or for an external schedule that can no
            // longer be found; the notification is then built with no content intent.
            var transitionTask = this.CreateTransitionArgs();
            var intent = transitionTask?.ToIntent().SetComponent(new ComponentName(builder.MContext, Java.Lang.Class.FromType(typeof(AlarmOutsiderTransit))));
            // The intent's hash code serves as the request code, and UpdateCurrent lets an
            // existing matching PendingIntent take this intent's extras.
            var pending = intent is not null ? PendingIntent.GetActivity(builder.MContext, intent.GetHashCode(), BroadcastInvokerActivity.GetActivityIntent(builder.MContext, intent), PendingIntentFlags.UpdateCurrent) : null;

            return builder
                .SetAutoCancel(true) // タップしたらアイコンが消えるように
                .SetSmallIcon(Resource.Drawable.ic_event_note_white_24dp)
                .SetContentTitle(Title)
                .SetContentText(string.Join(" ", BodyLines.Select(x => x.Trim())))
                .SetContentIntent(pending)
                .SetWhen(RaiseAt.ToMilliseconds(locale))
                .SetStyle(BodyLines.Aggregate(new NotificationCompat.InboxStyle(builder), (s, l) => s.AddLine(l)))
                .Build();
        }

        /// <summary>
        /// Must set every field that Deserialize reads, because the Serializable keys fix the
        /// stored layout.
        /// </summary>
        protected override byte[] Serialize()
        {
            var serializable = new Serializable
            {
                Identifier = Identifier,
                OriginDate = OriginDate,
                RaiseAt = RaiseAt,
                Title = Title,
                BodyLines = BodyLines,
                OwnerType = OwnerType,
                OwnerId = OwnerId,
                OwnerRepeatOrder = OwnerRepeatOrder,
                OwnerCalendarType = OwnerCalendarType,
                OwnerIdentifier = OwnerIdentifier,
            };

            return BundleSerializer.Serialize(serializable);
        }

        /// <summary>
        /// The routine case assumes OwnerRepeatOrder is set, which the public constructor does for
        /// every RoutineScheduleItem.
        /// </summary>
        private OutsiderTransitionArgs CreateTransitionArgs() => this.OwnerType switch
        {
            ReminderOwnerObjectType.Schedule => OutsiderTransitionArgs.Create(ScheduleDetailActivity.Args.Create(new ClientScheduleId(this.OwnerId))),
            ReminderOwnerObjectType.RoutineSchedule => OutsiderTransitionArgs.Create(ScheduleDetailActivity.Args.Create(new ClientRoutineId(this.OwnerId), this.OwnerRepeatOrder!.Value)),
            ReminderOwnerObjectType.AnomalySchedule => OutsiderTransitionArgs.Create(ScheduleDetailActivity.Args.Create(new ClientAnomalyRoutineId(this.OwnerId))),
            ReminderOwnerObjectType.ExternalSchedule => this.CreateExternalTransitionArgs(),
            _ => null,
        };

        /// <summary>
        /// Looks the schedule up when the notification is built, not when the entry was made. If
        /// the schedule is gone or is not a ReadableCalendarProviderSchedule, the user gets an
        /// in-app message and the notification gets no tap action.
        /// </summary>
        private OutsiderTransitionArgs CreateExternalTransitionArgs()
        {
            var key = new ExternalItemKey(this.OwnerCalendarType!.Value, this.OwnerIdentifier);
            var schedule = GarvivikApplication.Current.ExternalCalendarService.GetScheduleByIdentifier(key);
            if (schedule is Interop.ReadableCalendarProviderSchedule s)
                return OutsiderTransitionArgs.Create(ScheduleDetailActivity.Args.Create(s.InstanceIdentifier));

            Logger.Warn($"{key.Type} '{key.Identifier}' is not found, or not supported.");
            GarvivikApplication.Current.GarvivikNotification.PushCritical("この通知に対応する予定はすでに削除されています。");

            return null;
        }

        /// <summary>
        /// MessagePack stores members by their integer Key, not by name, so existing keys must keep
        /// their numbers and types for stored entries to stay readable.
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
            public IReadOnlyList<string> BodyLines { get; set; }

            [Key(5)]
            public ReminderOwnerObjectType OwnerType { get; set; }

            [Key(6)]
            public long OwnerId { get; set; }

            [Key(7)]
            public RepeatOrder? OwnerRepeatOrder { get; set; }

            [Key(8)]
            public ExternalCalendarType? OwnerCalendarType { get; set; }

            [Key(9)]
            public string OwnerIdentifier { get; set; }
        }
    }
}
