/*
 * Filters calendar items for display: all-day-only mode, and whether stamp schedules, including
 * untitled ones, are shown.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public readonly struct CalendarDisplayOptions
    {
        private readonly bool? _includeStampSchedulesProp;

        public bool AlldayOnly { get; }

        /// <summary>
        /// An explicit constructor value wins; when it is null, the user preference is read anew on
        /// every access.
        /// </summary>
        public bool IncludeStampSchedules => _includeStampSchedulesProp ??
            GarvivikApplication.Current.UserContext.UserPreference.StampScheduleShowType.Value == Shared.StampScheduleShowType.StampAndSchedule;

        public bool IncludeUntitledStampSchedules { get; }

        public CalendarDisplayOptions(bool alldayOnly = false, bool? includeStampSchedules = null, bool includeUntitledStampSchedules = false)
        {
            AlldayOnly = alldayOnly;
            _includeStampSchedulesProp = includeStampSchedules;
            IncludeUntitledStampSchedules = includeUntitledStampSchedules;
        }

        [Pure]
        public bool IsMatch(ISchedule schedule)
        {
            // Example: with default options and the preference set to StampAndSchedule, an
            // untitled stamp schedule fails, a titled one passes, and a non-stamp schedule passes
            // unless AlldayOnly rejects it.
            return (!AlldayOnly || schedule.IsAllday) && (!(schedule is IStampSchedule) || (IncludeStampSchedules && (IncludeUntitledStampSchedules || !string.IsNullOrEmpty(schedule.Title))));
        }
        
        [Pure]
        public bool IsMatch(ITermedTask task)
        {
            return !AlldayOnly || task.IsAllday;
        }
    }
}
