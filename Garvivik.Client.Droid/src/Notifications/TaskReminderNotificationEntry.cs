/*
 * Represents one reminder notification for the start or the end of a task, built from a live
 * ITermedTask, a margin and a reminder type, or restored from stored bytes. The constructor
 * derives the identifier and the raise time from the chosen end of the task's term. It also
 * records the owning task's kind and ids, and keeps a title and up to three body lines. Serialize
 * and Deserialize round-trip these fields through Serializable, and GetNotification adds a tap
 * action that opens the task's detail screen.
 */
using Android.App;
using Android.Content;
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

namespace Garvivik.Client.Droid.Notifications
{
    public class TaskReminderNotificationEntry : ReminderNotificationEntry
    {
        /// <summary>
        /// Backing field for OwnerRepeatOrder. It is null for plain tasks and set for routine and
        /// anomaly items.
        /// </summary>
        private readonly RepeatOrder? ownerRepeatOrder;

        protected override AlarmType AlarmType => AlarmType.TaskReminder;

        #region properties

        public override string Identifier { get; }

        public override UserDate OriginDate { get; }

        public override UserDateTime RaiseAt { get; }

        private string Title { get; }

        private IReadOnlyList<string> BodyLines { get; }

        private ReminderOwnerObjectType OwnerType { get; }

        private long OwnerId { get; }

        private RepeatOrder? OwnerRepeatOrder => this.ownerRepeatOrder;

        /// <summary>
        /// Start or End; it decides whether RaiseAt was taken from the start or the end of the
        /// term.
        /// </summary>
        public TaskReminderType TaskReminderType { get; }

        #endregion

        /// <summary>
        /// Only Deserialize calls this constructor, and it takes the values as stored with no
        /// checks.
        /// </summary>
        private TaskReminderNotificationEntry(
            string identifier,
            UserDate originDate,
            UserDateTime raiseAt,
            string title,
            IReadOnlyList<string> bodyLines,
            ReminderOwnerObjectType ownerType,
            long ownerId,
            RepeatOrder? ownerRepeatOrder,
            TaskReminderType taskReminderType)
        {
            this.Identifier = identifier;
            this.OriginDate = originDate;
            this.RaiseAt = raiseAt;
            this.Title = title;
            this.BodyLines = bodyLines;
            this.OwnerType = ownerType;
            this.OwnerId = ownerId;
            this.ownerRepeatOrder = ownerRepeatOrder;
            this.TaskReminderType = taskReminderType;
        }

        public TaskReminderNotificationEntry([NotNull] ITermedTask task, MarginMinutes marginMinutes, TaskReminderType reminderType)
        {
            switch (reminderType)
            {
                case TaskReminderType.Start:
                    // The identifier has the shape '{id type};{id value}:{repeat
                    // order}({margin};Start)'. The start and end reminders of one task at one
                    // margin differ only in the last part, so they are posted as separate
                    // notifications.
                    this.Identifier = $"{task.Id.Type};{task.Id.Value}:{task.Id.RepeatOrder}({marginMinutes};{nameof(TaskReminderType.Start)})";
                    this.RaiseAt = marginMinutes.ToRaisedAt(task.Term.StartsAt, task.IsAllday);
                    break;
                case TaskReminderType.End:
                    this.Identifier = $"{task.Id.Type};{task.Id.Value}:{task.Id.RepeatOrder}({marginMinutes};{nameof(TaskReminderType.End)})";
                    this.RaiseAt = marginMinutes.ToRaisedAt(task.Term.EndsAt, task.IsAllday);
                    break;
                default:
                    // Any other TaskReminderType value throws before any field is set.
                    throw new ArgumentOutOfRangeException(nameof(reminderType), reminderType, null);
            }

            this.TaskReminderType = reminderType;
            this.OriginDate = task.Term.Dates.Start;

            // The first matching case wins. OwnerId holds the task id for plain tasks and the
            // routine id for routine and anomaly items, which also carry their repeat order.
            switch (task)
            {
                case TermedTask t:
                    this.OwnerType = ReminderOwnerObjectType.Task;
                    this.OwnerId = ClientTaskId.UnsafeGetValue(t.Id);
                    this.ownerRepeatOrder = null;
                    break;
                case RoutineTaskItem item:
                    this.OwnerType = ReminderOwnerObjectType.RoutineTask;
                    this.OwnerId = ClientRoutineId.UnsafeGetValue(item.RoutineId);
                    this.ownerRepeatOrder = item.RepeatOrder;
                    break;
                case AnomalyTask item:
                    this.OwnerType = ReminderOwnerObjectType.AnomalyTask;
                    this.OwnerId = ClientAnomalyRoutineId.UnsafeGetValue(item.AnomalyRoutineId);
                    this.ownerRepeatOrder = item.RepeatOrder;
                    break;
                default:
                    // A task of any other type has no OwnerType, so construction throws.
                    throw new NotSupportedException(task.GetType().FullName);
            }

            const string noTitle = "(タイトルなし)";

            this.Title = string.IsNullOrEmpty(task.Title) ? noTitle : task.Title;
            // The body always describes the whole term, from start to end, whichever reminder type
            // this is. At most three lines are kept.
            this.BodyLines = ReminderNotificationEntry.EnumerateBodyLines(task.Term.StartsAt, task.Term.EndsAt, task.IsAllday, task.Location, task.Comment).Take(3).ToArray();
        }

        /// <summary>
        /// Reads bytes written by this class's Serialize; 'new' hides the base class's static
        /// Deserialize.
        /// </summary>
        public static new TaskReminderNotificationEntry Deserialize(byte[] serializedData)
        {
            var serializable = BundleSerializer.Deserialize<Serializable>(serializedData);
            return new TaskReminderNotificationEntry(serializable.Identifier, serializable.OriginDate, serializable.RaiseAt, serializable.Title, serializable.BodyLines, serializable.OwnerType, serializable.OwnerId, serializable.OwnerRepeatOrder, serializable.TaskReminderType);
        }

        public override Notification GetNotification(NotificationCompat.Builder builder, Java.Util.Locale locale)
        {
            // This is null only when OwnerType is not one of the three task kinds, in which case
            // the notification has no tap action.
            var transitionTask = this.CreateTransitionArgs();
            var intent = transitionTask?.ToIntent().SetComponent(new ComponentName(builder.MContext, Java.Lang.Class.FromType(typeof(AlarmOutsiderTransit))));
            // The request code comes from the intent's hash code, and UpdateCurrent makes a
            // matching existing PendingIntent carry this intent's extras.
            var pending = intent is not null ? PendingIntent.GetActivity(builder.MContext, intent.GetHashCode(), BroadcastInvokerActivity.GetActivityIntent(builder.MContext, intent), PendingIntentFlags.UpdateCurrent) : null;

            return builder
                .SetAutoCancel(true) // タップしたらアイコンが消えるように
                .SetSmallIcon(Resource.Drawable.ic_event_note_white_24dp)
                .SetContentTitle(Title)
                .SetContentText(string.Join(" ", BodyLines.Select(x => x.Trim())))
                .SetContentIntent(pending)
                .SetWhen(RaiseAt.ToMilliseconds(locale))
                .SetShowWhen(true)
                .SetStyle(BodyLines.Aggregate(new NotificationCompat.InboxStyle(builder), (s, l) => s.AddLine(l)))
                .Build();
        }

        /// <summary>
        /// Writes the nine values that Deserialize reads back by key.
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
                TaskReminderType = TaskReminderType,
            };

            return BundleSerializer.Serialize(serializable);
        }

        /// <summary>
        /// fromCalendar is always false here. The routine case assumes OwnerRepeatOrder is set,
        /// which the public constructor does for every RoutineTaskItem.
        /// </summary>
        private OutsiderTransitionArgs CreateTransitionArgs() => this.OwnerType switch
        {
            ReminderOwnerObjectType.Task => OutsiderTransitionArgs.Create(TaskDetailActivity.Args.Create(new ClientTaskId(this.OwnerId), fromCalendar: false)),
            ReminderOwnerObjectType.RoutineTask => OutsiderTransitionArgs.Create(TaskDetailActivity.Args.Create(new ClientRoutineId(this.OwnerId), this.OwnerRepeatOrder!.Value, fromCalendar: false)),
            ReminderOwnerObjectType.AnomalyTask => OutsiderTransitionArgs.Create(TaskDetailActivity.Args.Create(new ClientAnomalyRoutineId(this.OwnerId), fromCalendar: false)),
            _ => null,
        };

        /// <summary>
        /// Keys 0–8 fix the stored layout, so renumbering or retyping a key would make entries
        /// stored earlier unreadable or wrong.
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
            public TaskReminderType TaskReminderType { get; set; }
        }
    }
}
