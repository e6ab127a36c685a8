/*
 * Describes one calendar perspective (monthly, multiple days or daily) with a reactive current
 * date, month and CanShow flag, enter and leave hooks, a date for another perspective, and an
 * awaitable initial-date setter.
 */
using System.Threading.Tasks;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface ICalendarPerspectiveViewModel : IViewModel
    {
        CalendarPerspectiveType PerspectiveType { get; }

        UserDate DateForAnotherPerspective { get; }

        IReadOnlyReactiveProperty<UserDate> CurrentDate { get; }
        IReadOnlyReactiveProperty<UserMonth> CurrentMonth { get; }

        IReadOnlyReactiveProperty<bool> CanShow { get; }

        void OnEntered();
        void OnLeaving();

        Task SetInitialDateAsync(UserDate dateInterested);
    }

    public enum CalendarPerspectiveType
    {
        Monthly,
        MultipleDays,
        Daily,
    }
}
