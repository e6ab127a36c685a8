/*
 * Produces yearly occurrences on the configured month and day, stepping RepeatInterval + 1 years
 * each time. The day is clamped to the month's length, so day 29 of month 2 becomes 28 in common
 * years. StartMonth is the first month that holds an occurrence, and enumeration, direct lookup
 * and the maximum count all derive from it.
 */
using System.Collections.Generic;

namespace Garvivik.Shared.Logics
{
    public class YearlyRoutineDateProvider : RoutineDateProviderBase<YearlyRepeatSettings>
    {
        /// <summary>
        /// A flag is used because null is a valid result for StartMonth.
        /// </summary>
        bool _isStartMonthCalculated = false;
        UserMonth? _startMonth = null;

        UserMonth? StartMonth
        {
            get
            {
                if (_isStartMonthCalculated)
                    return _startMonth;
                var daysInMonth = System.DateTime.DaysInMonth(RepeatStartsOn.Year, TypedRepeatSettings.Month);
                // The start year's occurrence is used when it falls on or after RepeatStartsOn;
                // otherwise the next year's is used. If adding that year fails, there is no
                // occurrence at all and the result is null.
                var isStartMonthIsBeforeRepeatStartsOn = RepeatStartsOn <= new UserDate(RepeatStartsOn.Year, TypedRepeatSettings.Month, System.Math.Min(TypedRepeatSettings.Day, daysInMonth));
                var startMonth = new UserMonth(RepeatStartsOn.Year, TypedRepeatSettings.Month);
                _startMonth = isStartMonthIsBeforeRepeatStartsOn ?
                    startMonth :
                    startMonth.TryAddYears(1, out startMonth) ?
                        startMonth :
                        (UserMonth?)null;
                _isStartMonthCalculated = true;
                return _startMonth;
            }
        }

        public YearlyRoutineDateProvider(
            YearlyRepeatSettings typedRepeatSettings,
            UserDate repeatStartsOn,
            IRoutineFinishSettings finishSettings)
            : base(typedRepeatSettings, repeatStartsOn, finishSettings)
        {
        }

        protected override IEnumerable<(UserDate? Date, RepeatCount Count)> EnumerateDatesCore(IRoutineFinishSettings finishSettings)
        {
            if (StartMonth == null) yield break;
            var startMonth = StartMonth.Value;
            // Each occurrence is computed from StartMonth rather than from the previous one: count
            // n lies (RepeatInterval + 1) * (n - 1) years later.
            for (var count = new RepeatCount(1); ; ++count)
            {
                // A year overflow ends the sequence instead of throwing.
                if (!startMonth.TryAddYears((TypedRepeatSettings.RepeatInterval + 1) * (count.Value - 1), out var month))
                    yield break;
                var daysInMonth = System.DateTime.DaysInMonth(month.Year, month.Month);
                var date = new UserDate(month.Year, month.Month, System.Math.Min(TypedRepeatSettings.Day, daysInMonth));

                if (finishSettings.IsOver(date) || finishSettings.IsOver(count))
                    yield break;
                yield return (date, count);
            }
        }

        protected override UserDate? GetDateCore(RepeatCount count)
        {
            // Only reached when StartMonth exists, because a null StartMonth makes the maximum
            // count null and the base GetDate throws before calling this.
            if (StartMonth == null)
                throw new System.ArgumentOutOfRangeException(nameof(count));
            var startMonth = StartMonth.Value;
            var month = startMonth.AddYears((TypedRepeatSettings.RepeatInterval + 1) * (count.Value - 1));
            var daysInMonth = System.DateTime.DaysInMonth(month.Year, month.Month);
            return new UserDate(month.Year, month.Month, System.Math.Min(TypedRepeatSettings.Day, daysInMonth));
        }

        protected override RepeatCount? GetMaxRepeatCountCore(UserDate maxDate)
        {
            if (StartMonth == null)
                return null;
            var startMonth = StartMonth.Value;
            // Counts the yearly steps up to the last year whose date is not after maxDate.
            var maxDaysInMonth = System.DateTime.DaysInMonth(maxDate.Year, TypedRepeatSettings.Month);
            // Uses maxDate's own year only if that year's clamped date is not after maxDate.
            var lastYear = new UserDate(maxDate.Year, TypedRepeatSettings.Month, System.Math.Min(TypedRepeatSettings.Day, maxDaysInMonth)) <= maxDate ?
                maxDate.Year :
                maxDate.Year - 1;
            // Counts the years from the start year through lastYear inclusive, divides by the step
            // and rounds up. For example, lastYear four years after the start with interval 1
            // gives 5 / 2 = 2.5, rounded to 3 occurrences in years +0, +2 and +4.
            return RepeatCount.CreateOrNull((int)System.Math.Ceiling((lastYear - startMonth.Year + 1) / (TypedRepeatSettings.RepeatInterval + 1f)));
        }
    }
}
