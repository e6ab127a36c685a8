/*
 * Settings for repeating on the Nth given weekday of a month, held as Week (1 to 5) and one
 * DayOfWeeks value. These two values become RepeatParameter1 and RepeatParameter2. One constructor
 * validates explicit values, and the other derives both values from a sample date. ToDateProvider
 * passes the settings to a MonthlyDayOfWeekRoutineDateProvider, which produces the dates.
 */
using System;

namespace Garvivik.Shared.Logics
{
    public class MonthlyDayOfWeekRepeatSettings : RepeatSettingsBase
    {
        public override RepeatType RepeatType => RepeatType.MonthlyDayOfWeek;
        public int Week { get; }
        public DayOfWeeks DayOfWeek { get; }
        public override int? RepeatParameter1 => Week;
        public override int? RepeatParameter2 => (int)DayOfWeek;

        public MonthlyDayOfWeekRepeatSettings(
            int repeatInterval,
            int week,
            DayOfWeeks dayOfWeeks)
            : base(repeatInterval)
        {
            if (week < 1) { throw new ArgumentOutOfRangeException(nameof(week)); }
            if (week > 5) { throw new ArgumentOutOfRangeException(nameof(week)); }
            // Only exactly one of the seven named days is accepted; any other DayOfWeeks value
            // throws.
            if (dayOfWeeks != DayOfWeeks.Sunday && dayOfWeeks != DayOfWeeks.Monday && dayOfWeeks != DayOfWeeks.Tuesday && dayOfWeeks != DayOfWeeks.Wednesday && dayOfWeeks != DayOfWeeks.Thursday && dayOfWeeks != DayOfWeeks.Friday && dayOfWeeks != DayOfWeeks.Saturday) { throw new ArgumentOutOfRangeException(nameof(week)); }

            Week = week;
            DayOfWeek = dayOfWeeks;
        }

        public MonthlyDayOfWeekRepeatSettings(
            int repeatInterval,
            UserDate date)
            : base(repeatInterval)
        {
            // Rounds the day up to whole weeks, so days 1-7 give 1, 8-14 give 2 and 29-31 give 5;
            // for example, day 15 gives 21 / 7 = 3. The result always stays within 1 to 5 without
            // the explicit checks.
            Week = (date.Day + 6) / 7;
            // Converts the date's DayOfWeek into the DayOfWeeks type the settings store.
            DayOfWeek = date.DayOfWeek.ToDayOfWeeks();
        }

        public override IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings)
            => new MonthlyDayOfWeekRoutineDateProvider(this, startDate, finishSettings);
    }
}
