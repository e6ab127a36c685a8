/*
 * Six source kinds numbered 0 to 5; Unknown at zero is the default.
 */
#nullable enable

namespace Garvivik.Shared.Responses.iOSWidget
{
    public enum TaskListWidgetSourceType
    {
        Unknown = 0,
        InboxProject = 1,
        Starred = 2,
        Weekly = 3,
        Project = 4,
        Label = 5,
    }
}
