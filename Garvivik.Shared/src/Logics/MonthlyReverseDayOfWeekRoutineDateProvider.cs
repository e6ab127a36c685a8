/*
 * Computes the dates of a routine on the WeekFromLast-th given weekday, counted back from the end
 * of a month, every (RepeatInterval + 1) months. A cached start month anchors enumeration, single
 * lookups and counting. A month without the occurrence gives a null date but still takes a
 * repetition number. The start date's month is kept as the start month only if it has an
 * occurrence on or after the start day.
 */
namespace Garvivik.Shared.Logics
{
    using System;
    using System.Collections.Generic;

    public class MonthlyReverseDayOfWeekRoutineDateProvider : RoutineDateProviderBase<MonthlyReverseDayOfWeekRepeatSettings>
    {
        private readonly DayOfWeek _dayOfWeek;
        private bool _isStartMonthCalculated;
        private UserMonth? _startMonth;

        private UserMonth? StartMonth
        {
            get
            {
                if (this._isStartMonthCalculated) return this._startMonth;
                var month = this.RepeatStartsOn.ToMonth();
                var tsuki = this.GetDateInMonth(month);
                this._startMonth = tsuki != null && this.RepeatStartsOn.Day <= tsuki.Value.Day ? month : (month.TryAddMonths(1, out month) ? month : new UserMonth?());
                this._isStartMonthCalculated = true;
                return this._startMonth;
            }
        }

        public MonthlyReverseDayOfWeekRoutineDateProvider(MonthlyReverseDayOfWeekRepeatSettings typedRepeatSettings, UserDate repeatStartsOn, IRoutineFinishSettings finishSettings) : base(typedRepeatSettings, repeatStartsOn, finishSettings)
        {
            _dayOfWeek = TypedRepeatSettings.DayOfWeek.ToDayOfWeek();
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
                var date = GetDateInMonth(month);
                // When this month has no date, the month's first day is checked against the end
                // date instead.
                if (finishSettings.IsOver(date ?? month.FirstDate) || finishSettings.IsOver(count)) yield break;
                yield return (date, count);
                count++;
            }
        }

        protected override UserDate? GetDateCore(RepeatCount count)
        {
            if (!StartMonth.HasValue) throw new ArgumentOutOfRangeException(nameof(count));
            var sm = StartMonth.Value;
            var targetMonth = sm.AddMonths((TypedRepeatSettings.RepeatInterval + 1) * (count.Value - 1));
            return GetDateInMonth(targetMonth);
        }

        protected override RepeatCount? GetMaxRepeatCountCore(UserDate maxDate)
        {
            if (!StartMonth.HasValue) return null;
            var sm = StartMonth.Value;

            // Counts months up to maxDate; the last month counts only if its date is not after maxDate.
            var step = TypedRepeatSettings.RepeatInterval + 1;
            var months = (maxDate.Year - sm.Year) * 12 + (maxDate.Month - sm.Month);
            if (months < 0) return null;
            var n = months / step;
            var last = GetDateInMonth(sm.AddMonths(n * step));
            // Example: with step 1, a March start month and a maxDate of 10 May, months is 2 and n
            // is 2. May's date of 25 is after the 10th, so n drops to 1 and the result is 2.
            if (last.HasValue && last.Value.Year == maxDate.Year && last.Value.Month == maxDate.Month && last.Value.Day > maxDate.Day) n--;
            return RepeatCount.CreateOrNull(n + 1);
        }

        private UserDate? GetDateInMonth(UserMonth targetMonth)
        {
            var lastDate = targetMonth.LastDate;
            // Finds the last such weekday: for a 30-day month ending on weekday 2 with target
            // weekday 4, 30 − (2 − 4) = 32, which is past the end and so drops to 25.
            var firstDownDayOfWeek = lastDate.Day - ((int)lastDate.DayOfWeek - (int)_dayOfWeek);
            if (firstDownDayOfWeek > lastDate.Day) firstDownDayOfWeek -= 7;

            // Each week further from the last moves back 7 days; a day below 1 means the month has
            // no such occurrence.
            var targetDate = firstDownDayOfWeek - (TypedRepeatSettings.WeekFromLast - 1) * 7;
            if (targetDate < 1) return null;
            return targetMonth.Date((byte)targetDate);
        }
    }
}
