using System;
using Garvivik.Client.Notifications;
using Garvivik.Shared;

namespace Garvivik.Client.Droid
{
    /// <summary>
    /// In-app notification with an action button of its own title and, optionally, a handler run
    /// when the snackbar goes away without the action being tapped (used to commit an undoable
    /// deletion).
    /// </summary>
    public class PlatformInAppNotificationPayload : InAppNotificationPayload
    {
        public string ActionName { get; }

        public Action CompletionHandler { get; }

        private PlatformInAppNotificationPayload(NotificationLevel level, string message, string actionName, Action actionHandler, Action completionHandler)
            : base(level, message, actionHandler)
        {
            ActionName = actionName;
            CompletionHandler = completionHandler;
        }

        public static PlatformInAppNotificationPayload WithActionHandler(NotificationLevel level, string message, string actionName, Action actionHandler)
            => new PlatformInAppNotificationPayload(level, message, actionName, actionHandler, null);

        public static PlatformInAppNotificationPayload WithActionHandler(string message, string actionName, Action actionHandler)
            => WithActionHandler(NotificationLevel.Info, message, actionName, actionHandler);

        public static PlatformInAppNotificationPayload WithCompletionHandler(string message, string actionName, Action actionHandler, Action completionHandler)
            => new PlatformInAppNotificationPayload(NotificationLevel.Info, message, actionName, actionHandler, completionHandler);
    }
}
