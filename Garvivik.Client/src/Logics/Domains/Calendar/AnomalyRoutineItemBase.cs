/*
 * Represents one calendar occurrence of a routine that has an anomaly record. Each displayed value
 * comes from the anomaly data first, then from the parent routine, and for times finally from
 * UserTime.Zero. The schedule term is built lazily from those resolved values and cached. The key
 * identifies the item by its anomaly id alone, and routine parameters are switched off when the
 * anomaly stands on its own.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public abstract class AnomalyRoutineItemBase : RoutineItemBase
    {
        /// <summary>
        /// Built on first read and cached in _term. For example, if the anomaly's StartTime is null
        /// and the routine's StartTime is 9:00, the start is StartDate plus 9:00. An all-day item
        /// spans StartDate to StartDate.
        /// </summary>
        public sealed override ScheduleTermBase Term
            => _term ?? (_term = !IsAllday
                   ? (ScheduleTermBase)new ScheduleTerm(
                       AnomalyRoutineData.StartDate.Add(AnomalyRoutineData.StartTime ??
                                                        Routine.StartTime ?? UserTime.Zero),
                       AnomalyRoutineData.StartDate.Add(AnomalyRoutineData.EndTime ??
                                                        Routine.EndTime ?? UserTime.Zero))
                   : new AlldayScheduleTerm(AnomalyRoutineData.StartDate, AnomalyRoutineData.StartDate));

        private ScheduleTermBase _term;

        [NotNull]
        protected AnomalyRoutineData AnomalyRoutineData { get; }

        protected UserRoutineFamilyPreferenceData AnomalyPreferenceData { get; }

        public ClientAnomalyRoutineId AnomalyRoutineId => AnomalyRoutineData.AnomalyRoutineId;
        public RepeatOrder RepeatOrder => AnomalyRoutineData.RepeatOrder;

        public sealed override RoutineItemKey Key => new RoutineItemKey(this);
        public sealed override string Title => AnomalyRoutineData.Title ?? Routine.Title;
        public sealed override bool IsAllday => AnomalyRoutineData.IsAllDay ?? Routine.IsAllday;

        public sealed override UserTime? StartTime
            => IsAllday ? (UserTime?)null : AnomalyRoutineData.StartTime ?? Routine.StartTime ?? UserTime.Zero;

        public sealed override UserTime? EndTime
            => IsAllday ? (UserTime?)null : AnomalyRoutineData.EndTime ?? Routine.EndTime ?? UserTime.Zero;

        protected abstract bool HasSameTypeRoutine { get; }

        /// <summary>
        /// True when the anomaly is flagged Independent, or when the subclass reports no routine of
        /// the same type.
        /// </summary>
        public bool IsIndependent
            => AnomalyRoutineData.Attributes.HasFlag(AnomalyRoutineAttributes.Independent) ||
               !HasSameTypeRoutine;

        protected AnomalyRoutineItemBase(
            [NotNull] Routine routine,
            [NotNull] AnomalyRoutineData anomalyRoutineData,
            UserRoutineFamilyPreferenceData anomalyPreferenceData)
            : base(routine)
        {
            AnomalyRoutineData = anomalyRoutineData;
            AnomalyPreferenceData = anomalyPreferenceData;
        }

        /// <summary>
        /// Independent anomalies get parameters with IsEnabled false instead of the parent
        /// routine's parameters.
        /// </summary>
        [NotNull]
        public RoutineParameters GetRoutineParameters() =>
            IsIndependent ? new RoutineParameters {IsEnabled = false} : Routine.GetRoutineParameters();
    }
}
