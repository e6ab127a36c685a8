/*
 * Turns repeat settings, a start date and finish settings into numbered occurrences. Subclasses
 * supply three primitives: a lazy enumeration bounded by the finish settings, the date for a given
 * count, and the number of occurrences up to a date. From these the base derives the first and
 * last valid dates and the maximum repeat count, and caches each one on first access. The generic
 * subclass only keeps the settings strongly typed.
 */
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;

namespace Garvivik.Shared.Logics
{
    public abstract class RoutineDateProviderBase : IRoutineDateProvider
    {
        /// <summary>
        /// Each cached value has its own flag because null is a valid computed result and must not
        /// trigger recomputation.
        /// </summary>
        bool _isFirstValidDateCached = false;
        (UserDate Date, RepeatCount Count)? _firstValidDate = null;
        bool _isLasValidDateCached = false;
        (UserDate Date, RepeatCount Count)? _lastValidDate = null;
        bool _isMaxRepeatCountCached;
        RepeatCount? _maxRepeatCount = null;

        public abstract IRepeatSettings RepeatSettings { get; }
        public UserDate RepeatStartsOn { get; }
        public IRoutineFinishSettings FinishSettings { get; }
        public (UserDate Date, RepeatCount Count)? FirstValidDate
        {
            get
            {
                if (_isFirstValidDateCached)
                    return _firstValidDate;
                _firstValidDate = GetFirstValidDate();
                _isFirstValidDateCached = true;
                return _firstValidDate;
            }
        }
        public (UserDate Date, RepeatCount Count)? LastValidDate
        {
            get
            {
                if (_isLasValidDateCached)
                    return _lastValidDate;
                _lastValidDate = GetLastValidDate();
                _isLasValidDateCached = true;
                return _lastValidDate;
            }
        }
        public RepeatCount? MaxRepeatCount
        {
            get
            {
                if (_isMaxRepeatCountCached)
                    return _maxRepeatCount;
                _maxRepeatCount = GetMaxRepeatCount();
                _isMaxRepeatCountCached = true;
                return _maxRepeatCount;
            }
        }

        protected RoutineDateProviderBase(
            UserDate repeatStartsOn,
            IRoutineFinishSettings finishSettings)
        {
            RepeatStartsOn = repeatStartsOn;
            FinishSettings = finishSettings;
        }

        public System.Collections.Generic.IEnumerable<(UserDate Date, RepeatCount Count)> EnumerateDates()
        {
            // Entries whose date is null are dropped, but the remaining entries keep their
            // original counts, so the counts can have gaps.
            foreach (var (date, count) in EnumerateDatesCore(FinishSettings))
                if (date != null)
                    yield return (date.Value, count);
        }

        public UserDate? GetDate(RepeatCount count)
        {
            // Throws when there are no occurrences at all or when the count is beyond the maximum.
            // Because both checks run first, GetDateCore is only reached for counts within range.
            if (MaxRepeatCount == null)
                throw new ArgumentOutOfRangeException(nameof(count));
            if (count > MaxRepeatCount.Value)
                throw new ArgumentOutOfRangeException(nameof(count));
            return GetDateCore(count);
        }

        (UserDate Date, RepeatCount Count)? GetFirstValidDate()
            => EnumerateDates().FirstOrNull();

        (UserDate Date, RepeatCount Count)? GetLastValidDate()
        {
            // Asks GetDateCore for each count, enumerating from MaxRepeatCount down to 1. It
            // returns the first count that has a date, so trailing counts without a date are
            // skipped.
            if (MaxRepeatCount == null) return null;
            foreach (var count in MaxRepeatCount.Value.Enumerate(new RepeatCount(1)))
            {
                var date = GetDateCore(count);
                if (date != null)
                    return (date.Value, count);
            }
            return null;
        }

        RepeatCount? GetMaxRepeatCount()
        {
            // Caps the end date at UserDate.MaxValue, so a routine with no end date is counted up
            // to the latest representable date.
            var repeatEndDate = UserDate.Earlier(FinishSettings.RepeatEndsOn, UserDate.MaxValue).Value;
            var maxRepeat = GetMaxRepeatCountCore(repeatEndDate);
            if (maxRepeat == null) return null;
            // The configured count limit wins when it is smaller. For example, dates allowing 10
            // occurrences with a limit of 4 give 4.
            if (FinishSettings.RepeatCount != null)
                if (FinishSettings.RepeatCount.Value < maxRepeat.Value.Value)
                    maxRepeat = RepeatCount.CreateOrNull(FinishSettings.RepeatCount.Value);
            return maxRepeat;
        }

        /// <summary>
        /// Must stop once the finish settings report that the date or the count is over. It may
        /// yield null dates for counts that have no date.
        /// </summary>
        protected abstract IEnumerable<(UserDate? Date, RepeatCount Count)> EnumerateDatesCore(IRoutineFinishSettings finishSettings);
        /// <summary>
        /// Computes the date for a count directly, without enumerating.
        /// </summary>
        protected abstract UserDate? GetDateCore(RepeatCount count);
        /// <summary>
        /// Returns how many occurrences fall on or before maxDate, or null when there are none.
        /// </summary>
        protected abstract RepeatCount? GetMaxRepeatCountCore(UserDate maxDate);
    }

    public abstract class RoutineDateProviderBase<T> : RoutineDateProviderBase
        where T : IRepeatSettings
    {
        public T TypedRepeatSettings { get; }
        public override IRepeatSettings RepeatSettings => TypedRepeatSettings;

        protected RoutineDateProviderBase(
            T typedRepeatSettings,
            UserDate repeatStartsOn,
            IRoutineFinishSettings finishSettings)
            : base(repeatStartsOn, finishSettings)
        {
            TypedRepeatSettings = typedRepeatSettings;
        }
    }
}
