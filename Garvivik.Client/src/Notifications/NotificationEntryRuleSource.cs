/*
 * Single shared instance exposed as Empty; the private constructor blocks other instances.
 */
namespace Garvivik.Client.Notifications
{
    public class NotificationEntryRuleSource
    {
        private NotificationEntryRuleSource() { }

        public static NotificationEntryRuleSource Empty { get; } = new NotificationEntryRuleSource();
    }
}
