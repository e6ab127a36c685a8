/*
 * Read-only row data for a schedule template; only Title and HasReminder are non-nullable, so
 * every other field may be absent.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface IScheduleTemplateListItem
    {
        string Title { get; }

        bool? IsAllday { get; }
        UserTime? StartTime { get; }
        UserTime? EndTime { get; }
        string? Location { get; }
        string? Comment { get; }
        Color? Color { get; }

        bool HasReminder { get; }
    }
}
