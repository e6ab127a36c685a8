/*
 * Builds and posts one Android notification for a PlatformNotificationEntry. It picks a builder
 * for the entry's channel, lets the entry fill it in using the device's first locale, then posts
 * the result.
 */
using Android.App;
using Android.Content;
using Android.OS;
using JetBrains.Annotations;
using ApplicationContext = Android.Content.Context;

namespace Garvivik.Client.Droid.Notifications
{
    public static class AlarmHandler
    {
        public static void Handle([NotNull] PlatformNotificationEntry entry, ApplicationContext context)
        {
            var nm = (NotificationManager)context.GetSystemService(Context.NotificationService);
            var builder = AlarmHandler.GetBuilder(entry.ChannelFactory, nm, context);
            var notification = entry.GetNotification(builder, context.Resources.Configuration.Locales.Get(0));
            // The tag is the entry's identifier and the id is always 0, so a new entry with a
            // matching identifier replaces the notification already shown.
            nm.Notify(entry.Identifier, 0, notification);
        }

        private static AndroidX.Core.App.NotificationCompat.Builder GetBuilder(NotificationChannelFactory channelFactory, NotificationManager notificationManager, ApplicationContext context)
        {
            // From API 26 priority and sound come from the channel, so the channel must exist
            // before the builder names its id. Earlier versions set them on each notification.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = channelFactory.GetOrCreateChannel(notificationManager);
                return new AndroidX.Core.App.NotificationCompat.Builder(context, channel.Id);
            }

            return new AndroidX.Core.App.NotificationCompat.Builder(context)
                .SetPriority((int)NotificationPriority.High)
                .SetDefaults((int)NotificationDefaults.All);
        }
    }
}
