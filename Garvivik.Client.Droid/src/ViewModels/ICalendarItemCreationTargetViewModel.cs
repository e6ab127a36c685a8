/*
 * View model for item creation that reports title focus and fills a given schedule or task editor,
 * returning an editor of the same type.
 */
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface ICalendarItemCreationTargetViewModel : IViewModel
    {
        bool HasTitleFocused { get; }

        ScheduleEditor CopyTo(ScheduleEditor target);
        TaskEditor CopyTo(TaskEditor target);
    }

    public enum CalendarItemCreationFocusOperation
    {
        Nothing,

        TitleFocus,
        ClearFocus,
    }
}
