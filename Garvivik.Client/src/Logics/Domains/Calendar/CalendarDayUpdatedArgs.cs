/*
 * Carries the changed day and an urgency flag to Updated subscribers; immutable once built.
 */
namespace Garvivik.Client.Logics.Domains.Calendar
{
    public readonly struct CalendarDayUpdatedArgs
    {
        public CalendarDay Day { get; }

        public bool IsUrgent { get; }

        public CalendarDayUpdatedArgs(CalendarDay day, bool isUrgent)
        {
            Day = day;
            IsUrgent = isUrgent;
        }
    }
}
