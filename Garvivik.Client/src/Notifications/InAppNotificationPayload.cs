/*
 * Immutable description of one in-app notification: level, message, optional callback and display
 * duration. The shorter constructors chain into the full one, defaulting to no callback and three
 * seconds.
 */
using System;
using Garvivik.Shared;

namespace Garvivik.Client.Notifications
{
    /// <summary>
    /// All properties are get-only and set once in the full constructor.
    /// </summary>
    public class InAppNotificationPayload
    {
        public InAppNotificationPayload(NotificationLevel level, string message)
            : this(level, message, null)
        {
        }

        public InAppNotificationPayload(NotificationLevel level, string message, Action callback)
            : this(level, message, callback, TimeSpan.FromSeconds(3.0))
        {
        }

        public InAppNotificationPayload(NotificationLevel level, string message, Action callback, TimeSpan duration)
        {
            Level = level;
            Message = message;
            Callback = callback;
            Duration = duration;
        }

        public NotificationLevel Level { get; }
        public string Message { get; }

        public TimeSpan Duration { get; }

        public Action Callback { get; }
    }
}
