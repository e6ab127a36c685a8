/*
 * Android system notifier that switches between two delivery modes. In the foreground it cancels
 * scheduled alarms, subscribes to the notification queue and passes each notification straight to
 * the alarm handler. In the background it drops that subscription and schedules up to 450 queued
 * entries as exact alarms, which the broadcast receiver delivers later. The serial disposable
 * holds the foreground subscriptions, so assigning to it replaces or ends them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Notifications;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Notifications
{
    public class PlatformNotifier : SystemNotifierBase<PlatformNotificationEntry>
    {
        public const int MaxNotificationCount = 450; // Android 12 で最大のスケジュールが出来る Notificationの数
        public const int MaxBodyLines = 3;
     
        private readonly AlarmNotifier _notifier = new();
        private readonly SerialDisposable _disposable = new();

        public override void Initialize()
        {
            NotificationChannelFactory.CreateChannels(Android.App.Application.Context);
        }

        protected override void StartCore()
        {
            Reconnect();
        }

        public void ScheduleNotifications(IReadOnlyList<PlatformNotificationEntry> entries)
        {
            _notifier.Register(entries);
        }

        public override void PrepareForForeground()
        {
            // Does nothing until the user context is initialized. After that it cancels the alarms
            // and their stored entries before subscribing again.
            if (!(GarvivikApplication.Current?.HasUserContextInitialized ?? false)) return;
            CancelAllNotification();
            Reconnect();
        }

        public override void PrepareForBackground()
        {
            // If the notifier has not started yet, the alarms are scheduled once IsStarted first
            // becomes true; that wait is not awaited by the caller.
            if (IsStarted.Value)
            {
                StartAlarm();
            }
            else
            {
                TaskExtensions.Forget(WaitUntilStartedAsync());
            }

            async Task WaitUntilStartedAsync()
            {
                await IsStarted.FirstAsync(x => x);
                StartAlarm();
            }
        }

        public override NotificationEntryRule GetEntryRule(NotificationEntryRuleSource source)
        {
            return new NotificationEntryRule(MaxBodyLines);
        }

        public override IEnumerable<PlatformNotificationEntry> EnumerateNotificationEntries(CalendarDay day)
        {
            // Each schedule reminder becomes one entry, and so does each task start and end
            // reminder; the day's daily entries follow them.
            var reminderEntries = day.Schedules
               .SelectMany(x => x.Reminders.Select<MarginMinutes, ReminderNotificationEntry>(y => new ScheduleReminderNotificationEntry(x, y)))
               .Concat(day.AllTasks.SelectMany(x => x.StartReminders
                   .Select(y => new TaskReminderNotificationEntry(x, y, TaskReminderType.Start))
                   .Concat(x.EndReminders.Select(y => new TaskReminderNotificationEntry(x, y, TaskReminderType.End)))));
            var dailyEntries = DailyNotificationEntry.TryCreateFrom(day).Cast<PlatformNotificationEntry>();
            return reminderEntries.Concat(dailyEntries);
        }

        public override IEnumerable<PlatformNotificationEntry> EnumerateFillerNotificationEntries(
            UserDateTime now,
            UserDate rangeEnd,
            int maxCount)
        {
            // No filler entries are produced on Android; the sequence is always empty.
            yield break;
        }

        public void CancelAllNotification()
        {
            _notifier.CancelAll(true);
        }

        private void Reconnect()
        {
            // Assigning replaces and disposes any previous subscription pair, so repeated
            // reconnects do not stack handlers.
            _disposable.Disposable = StableCompositeDisposable.Create(
                Queue.Notifications.Subscribe(x =>
                {
                    AlarmHandler.Handle(x, Android.App.Application.Context);
                }),
                FirebaseMessaging.HandleNotificationPreferenceUpdates());

            Queue.Reset();

            // The token update is started and not awaited.
            TaskExtensions.Forget(FirebaseMessaging.UpdateNotificationTokenAsync());
        }

        private void StartAlarm()
        {
            // Takes at most MaxNotificationCount entries, then disposes the foreground
            // subscriptions before the entries are scheduled as alarms.
            var entries = Queue.GetEntries(MaxNotificationCount);
            _disposable.Disposable = null;
            ScheduleNotifications(entries);
        }
    }
}
