/*
 * Severity rises with the value, from Debug at 0 to Critical at 4.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum NotificationLevel
    {
        Debug = 0,
        Info = 1,
        Suggestion = 2,
        Warning = 3,
        Critical = 4,
    }
}
