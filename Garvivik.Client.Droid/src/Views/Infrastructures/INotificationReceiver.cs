/*
 * Shows an in-app notification payload and returns a bool.
 */
using Garvivik.Client.Notifications;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface INotificationReceiver
    {
        bool ShowInAppNotification(InAppNotificationPayload payload);
    }
}
