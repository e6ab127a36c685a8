/*
 * Settings for repeating on a fixed day number of the month, 1 to 31, exposed as RepeatParameter1
 * with no second parameter. Dates come from a MonthlyDayRoutineDateProvider.
 */
using System;

namespace Garvivik.Shared.Logics
{
    public class MonthlyDayRepeatSettings : RepeatSettingsBase
    {
        public override RepeatType RepeatType => RepeatType.MonthlyDay;
        public int Day { get; }
        public override int? RepeatParameter1 => Day;
        public override int? RepeatParameter2 => null;

        public MonthlyDayRepeatSettings(
            int repeatInterval,
            int day)
            : base(repeatInterval)
        {
            if (day < 1) { throw new ArgumentOutOfRangeException(nameof(day)); }
            // Day 31 is accepted without reference to any particular month.
            if (day > 31) { throw new ArgumentOutOfRangeException(nameof(day)); }

            Day = day;
        }

        /// <summary>
        /// Takes the day number from the date and passes it through the validating constructor.
        /// </summary>
        public MonthlyDayRepeatSettings(int repeatInterval, UserDate date)
            : this(repeatInterval, date.Day)
        {
        }

        public override IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings)
            => new MonthlyDayRoutineDateProvider(this, startDate, finishSettings);
    }
}
