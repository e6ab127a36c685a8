/*
 * Disposable system notifier with start, foreground and background hooks, plus reminder owner
 * kinds numbered 1 to 7, schedule kinds before task kinds.
 */
using System;
using JetBrains.Annotations;

namespace Garvivik.Client.Notifications
{
    public interface ISystemNotifier : IDisposable
    {
        void Start();

        void PrepareForForeground();
        void PrepareForBackground();

        NotificationEntryRule GetEntryRule(NotificationEntryRuleSource source);
    }

    public enum ReminderOwnerObjectType
    {
        Schedule = 1,
        RoutineSchedule = 2,
        AnomalySchedule = 3,
        ExternalSchedule = 4,
        Task = 5,
        RoutineTask = 6,
        AnomalyTask = 7,
    }
}
