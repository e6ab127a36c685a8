/*
 * Computes the dates of a routine that falls on the Week-th given weekday of a month, every
 * (RepeatInterval + 1) months. The first month is worked out once from the start date and cached.
 * Enumeration, single lookups and counting all step from that month by whole months and use
 * GetDateInMonth to find the day. A month without that occurrence still uses up a repetition
 * number and gives a null date.
 */
namespace Garvivik.Shared.Logics
{
    using System;
    using System.Collections.Generic;

    public class MonthlyDayOfWeekRoutineDateProvider : RoutineDateProviderBase<MonthlyDayOfWeekRepeatSettings>
    {
        private readonly DayOfWeek _dayOfWeek;
        /// <summary>
        /// This separate flag is needed because null is a valid cached result, meaning no start
        /// month could be found.
        /// </summary>
        private bool _isStartMonthCalculated;
        private UserMonth? _startMonth;

        private UserMonth? StartMonth
        {
            get
            {
                if (this._isStartMonthCalculated) return this._startMonth;
                var month = this.RepeatStartsOn.ToMonth();
                var tsuki = this.GetDateInMonth(month);
                // The start month stays when the start day is on or before its occurrence, or when
                // the month has no occurrence. Otherwise the next month is used, or null if adding
                // a month fails.
                this._startMonth = tsuki == null || this.RepeatStartsOn.Day <= tsuki.Value.Day ? month : (month.TryAddMonths(1, out month) ? month : new UserMonth?());
                this._isStartMonthCalculated = true;

                return this._startMonth;
            }
        }

        public MonthlyDayOfWeekRoutineDateProvider(MonthlyDayOfWeekRepeatSettings typedRepeatSettings, UserDate repeatStartsOn, IRoutineFinishSettings finishSettings) : base(typedRepeatSettings, repeatStartsOn, finishSettings)
        {
        this._dayOfWeek = this.TypedRepeatSettings.DayOfWeek.ToDayOfWeek();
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
                // When this month has no date, the month's last day is checked against the end
                // date instead.
                if (finishSettings.IsOver(date ?? month.LastDate) || finishSettings.IsOver(count)) yield break;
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

            // Counts months from the start month to maxDate.
            return RepeatCount.CreateOrNull(((maxDate.Year - sm.Year) * 12 + (maxDate.Month - sm.Month)) / (TypedRepeatSettings.RepeatInterval + 1) + 1);
        }

        private UserDate? GetDateInMonth(UserMonth targetMonth)
        {
            var wd = new UserDate(targetMonth.Year, targetMonth.Month, (byte)1).DayOfWeek;
            // This gives the first such weekday as a day from 1 to 7: if the 1st is weekday 3 and
            // the target is weekday 1, then 1 − 3 + 1 = −1, which becomes 6.
            var date = (int)this._dayOfWeek - (int)wd + 1;
            if (date < 1) date += 7;

            // With Week 2 this moves to day 13; a result past the month's length returns null.
            date = ((TypedRepeatSettings.Week - 1) * 7) + date;
            var lastDate = DateTime.DaysInMonth(targetMonth.Year, targetMonth.Month);
            if (date > lastDate) return null;
            return targetMonth.Date((byte)date);
        }
    }
}
