/*
 * Represents the occurrence of a routine at a given repeat order, taking the title, all-day flag
 * and times straight from the routine. The occurrence date is either looked up from the routine by
 * repeat order or passed in, and the schedule term is built from it once and cached.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public abstract class NormalRoutineItemBase : RoutineItemBase
    {
        /// <summary>
        /// For a timed item, both Routine.StartTime and Routine.EndTime must have values, since
        /// .Value is read on each of them here.
        /// </summary>
        public sealed override ScheduleTermBase Term
            => _term ?? (_term = !IsAllday
                   ? (ScheduleTermBase)new ScheduleTerm(
                       _startDate.Add(Routine.StartTime.Value),
                       _startDate.Add(Routine.EndTime.Value))
                   : new AlldayScheduleTerm(_startDate, _startDate));

        private readonly UserDate _startDate;
        private ScheduleTermBase _term;

        public RepeatOrder RepeatOrder { get; }

        public sealed override RoutineItemKey Key => new RoutineItemKey(this);
        public sealed override string Title => Routine.Title;
        public sealed override bool IsAllday => Routine.IsAllday;
        public sealed override UserTime? StartTime => Routine.StartTime;
        public sealed override UserTime? EndTime => Routine.EndTime;

        protected NormalRoutineItemBase([NotNull] Routine routine, RepeatOrder repeatOrder)
            : base(routine)
        {
            RepeatOrder = repeatOrder;
            // A repeat order for which the routine yields no date is rejected with an
            // ArgumentException.
            _startDate = Routine.GetDate(repeatOrder) ??
                         throw new ArgumentException($"RepeatOrder {repeatOrder} に該当する日付が存在しません。",
                             nameof(repeatOrder));
        }

        /// <summary>
        /// Takes the given date as it is, without checking it against the routine or the repeat
        /// order.
        /// </summary>
        protected NormalRoutineItemBase([NotNull] Routine routine, RepeatOrder repeatOrder, UserDate startDate)
            : base(routine)
        {
            RepeatOrder = repeatOrder;
            _startDate = startDate;
        }

        [NotNull]
        public RoutineParameters GetRoutineParameters() => Routine.GetRoutineParameters();
    }
}
