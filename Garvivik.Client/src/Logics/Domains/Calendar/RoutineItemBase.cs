/*
 * Common base for routine calendar items: it holds the routine and exposes the ICalendarItem
 * members, leaving the term, key, type and displayed values to subclasses.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public abstract class RoutineItemBase : ICalendarItem
    {
        [NotNull]
        public Routine Routine { get; }

        [NotNull]
        public abstract ScheduleTermBase Term { get; }

        #region ICalendarItem

        public abstract RoutineItemKey Key { get; }

        public ClientRoutineId RoutineId => Routine.RoutineId;

        public abstract RoutineItemType Type { get; }

        /// <summary>
        /// The calendar range is taken from the subclass's Term, so reading it can trigger the lazy
        /// term construction there.
        /// </summary>
        public UserTerm CalendarTerm => Term.Dates;

        public abstract string Title { get; }

        public abstract bool IsAllday { get; }

        public abstract UserTime? StartTime { get; }

        public abstract UserTime? EndTime { get; }

        #endregion

        protected RoutineItemBase([NotNull] Routine routine)
        {
            Routine = routine;
        }
    }
}
