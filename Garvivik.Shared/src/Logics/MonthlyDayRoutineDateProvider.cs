/*
 * Computes the dates of a routine on a fixed day number of the month, every (RepeatInterval + 1)
 * months. The first month, cached on first use, is the start date's month if the start day is on
 * or before that day number, and otherwise the next month. In shorter months the day is clamped to
 * the last day, so every repetition has a date.
 */
namespace Garvivik.Shared.Logics
{
    using System;
    using System.Collections.Generic;

    public class MonthlyDayRoutineDateProvider : RoutineDateProviderBase<MonthlyDayRepeatSettings>
    {
        /// <summary>
        /// Tracks whether _startMonth was computed, since null is itself a cached result.
        /// </summary>
        private bool _isStartMonthCalculated;
        private UserMonth? _startMonth;

        private UserMonth? StartMonth
        {
            get
            {
                if (this._isStartMonthCalculated) return this._startMonth;
                var tsuki = new UserMonth(RepeatStartsOn.Year, RepeatStartsOn.Month);
                var day = RepeatStartsOn.Day;
                // If adding the month fails, the null start month makes enumeration yield nothing
                // and makes GetDateCore throw.
                this._startMonth = day <= TypedRepeatSettings.Day ? tsuki : (tsuki.TryAddMonths(1, out tsuki) ? tsuki : new UserMonth?());
                this._isStartMonthCalculated = true;

                return this._startMonth;
            }
        }

        public MonthlyDayRoutineDateProvider(MonthlyDayRepeatSettings typedRepeatSettings, UserDate repeatStartsOn, IRoutineFinishSettings finishSettings) : base(typedRepeatSettings, repeatStartsOn, finishSettings)
        {
        }

        protected override IEnumerable<(UserDate? Date, RepeatCount Count)> EnumerateDatesCore(IRoutineFinishSettings finishSettings)
        {
            if (!StartMonth.HasValue) yield break;
            var sm = StartMonth.Value;
            var count = new RepeatCount(1);
            while (true)
            {
                if (!sm.TryAddMonths((TypedRepeatSettings.RepeatInterval + 1) * (count.Value - 1), out var month))
                    yield break;
                var maxDay = DateTime.DaysInMonth(month.Year, month.Month);
                // For example, day 31 in a 30-day month becomes day 30.
                var date = new UserDate(month.Year, month.Month, (byte)Math.Min(TypedRepeatSettings.Day, maxDay));
                if (finishSettings.IsOver(date) || finishSettings.IsOver(count)) yield break;
                yield return (date, count);
                count++;
            }
        }

        protected override UserDate? GetDateCore(RepeatCount count)
        {
            if (!StartMonth.HasValue) throw new ArgumentOutOfRangeException(nameof(count));
            var sm = StartMonth.Value;
            var targetMonth = sm.AddMonths((TypedRepeatSettings.RepeatInterval + 1) * (count.Value - 1));
            var maxDay = DateTime.DaysInMonth(targetMonth.Year, targetMonth.Month);
            return new UserDate(targetMonth.Year, targetMonth.Month, (byte)Math.Min(TypedRepeatSettings.Day, maxDay));
        }

        protected override RepeatCount? GetMaxRepeatCountCore(UserDate maxDate)
        {
            if (!StartMonth.HasValue) return null;
            var sm = StartMonth.Value;

            // Whole months from the start month to maxDate, divided by the step, plus one: a
            // January start with interval 1 and a maxDate in June gives 5 / 2 + 1 = 3, for
            // January, March and May.
            return RepeatCount.CreateOrNull(((maxDate.Year - sm.Year) * 12 + (maxDate.Month - sm.Month)) / (TypedRepeatSettings.RepeatInterval + 1) + 1);
        }
    }
}
