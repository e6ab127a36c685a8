/*
 * Carries an optional cap on a notification's body line count.
 */
namespace Garvivik.Client.Notifications
{
    public class NotificationEntryRule
    {
        public int? MaxBodyLines { get; }

        public NotificationEntryRule(int? maxBodyLines)
        {
            MaxBodyLines = maxBodyLines;
        }
    }
}
