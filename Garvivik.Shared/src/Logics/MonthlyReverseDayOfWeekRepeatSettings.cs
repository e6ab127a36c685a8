/*
 * Settings for repeating on the Nth given weekday counted back from the end of a month, held as
 * WeekFromLast (1 to 5) and one DayOfWeeks value. These become the two repeat parameters. They are
 * either validated explicitly or derived from a sample date using that month's length.
 * ToDateProvider hands them to a MonthlyReverseDayOfWeekRoutineDateProvider.
 */
using System;

namespace Garvivik.Shared.Logics
{
    public class MonthlyReverseDayOfWeekRepeatSettings : RepeatSettingsBase
    {
        public override RepeatType RepeatType => RepeatType.MonthlyReverseDayOfWeek;
        public int WeekFromLast { get; }
        public DayOfWeeks DayOfWeek { get; }
        public override int? RepeatParameter1 => (int)WeekFromLast;
        public override int? RepeatParameter2 => (int)DayOfWeek;

        public MonthlyReverseDayOfWeekRepeatSettings(
            int repeatInterval,
            int weekFromLast,
            DayOfWeeks dayOfWeeks)
            : base(repeatInterval)
        {
            if (weekFromLast < 1) { throw new ArgumentOutOfRangeException(nameof(weekFromLast)); }
            if (weekFromLast > 5) { throw new ArgumentOutOfRangeException(nameof(weekFromLast)); }
            // Only exactly one of the seven named days is accepted; any other DayOfWeeks value
            // throws.
            if (dayOfWeeks != DayOfWeeks.Sunday && dayOfWeeks != DayOfWeeks.Monday && dayOfWeeks != DayOfWeeks.Tuesday && dayOfWeeks != DayOfWeeks.Wednesday && dayOfWeeks != DayOfWeeks.Thursday && dayOfWeeks != DayOfWeeks.Friday && dayOfWeeks != DayOfWeeks.Saturday) { throw new ArgumentOutOfRangeException(nameof(weekFromLast)); }

            WeekFromLast = weekFromLast;
            DayOfWeek = dayOfWeeks;
        }

        public MonthlyReverseDayOfWeekRepeatSettings(
            int repeatInterval,
            UserDate date)
            : base(repeatInterval)
        {
            // The month's last day is needed because the position is counted from the end.
            var month = date.ToMonth();
            var lastDay = month.LastDate.Day;
            // Counts the days from this date to the month's end inclusive, then rounds up to
            // weeks. In a 31-day month, day 25 gives 7 days and 13 / 7 = 1 (the last such
            // weekday), day 24 gives 8 and 14 / 7 = 2, and day 31 gives 1 and 7 / 7 = 1.
            WeekFromLast = ((lastDay - date.Day + 1) + 6) / 7;
            DayOfWeek = date.DayOfWeek.ToDayOfWeeks();
        }

        public override IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings)
            => new MonthlyReverseDayOfWeekRoutineDateProvider(this, startDate, finishSettings);
    }
}
