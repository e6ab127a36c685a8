/*
 * Schedules a routine occurrence that carries a stamp: each constructor hands the schedule and
 * repeat order to the base, keeps the stamp data, then builds the stamp from that data.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class RoutineStampScheduleItem : RoutineScheduleItem, IStampSchedule
    {
        private readonly Repositories.RoutineStampData _d;
        public Stamp Stamp { get; }

        public RoutineStampScheduleItem([NotNull] RoutineSchedule routineSchedule, RepeatOrder repeatOrder,
            [NotNull] Repositories.RoutineStampData routineStampData) : base(routineSchedule, repeatOrder)
        {
            _d = routineStampData;

            // The base constructor has already run, so Term and RepeatOrder are set; the stamp
            // gets this item and only the date part of the start.
            Stamp = new NormalRoutineItemAttachedStamp(routineStampData, this, Term.StartsAt.Date, RepeatOrder);
        }

        /// <summary>
        /// Same as the first constructor, but also passes an explicit start date to the base.
        /// </summary>
        public RoutineStampScheduleItem([NotNull] RoutineSchedule routineSchedule, RepeatOrder repeatOrder,
            UserDate startDate, [NotNull] Repositories.RoutineStampData routineStampData) : base(
            routineSchedule, repeatOrder, startDate)
        {
            _d = routineStampData;

            Stamp = new NormalRoutineItemAttachedStamp(routineStampData, this, Term.StartsAt.Date, RepeatOrder);
        }
    }
}
