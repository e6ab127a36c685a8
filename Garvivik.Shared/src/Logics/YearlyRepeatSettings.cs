/*
 * Yearly settings on a month and a day, each checked only against fixed bounds, so a pair such as
 * month 2, day 30 is accepted. They become the two repeat parameters, and
 * YearlyRoutineDateProvider produces the dates. The date-based constructor copies a date's month
 * and day through the validating constructor.
 */
using System;

namespace Garvivik.Shared.Logics
{
    public class YearlyRepeatSettings : RepeatSettingsBase
    {
        public override RepeatType RepeatType => RepeatType.Yearly;
        public int Month { get; }
        public int Day { get; }
        public override int? RepeatParameter1 => Month;
        public override int? RepeatParameter2 => Day;

        public YearlyRepeatSettings(
            int repeatInterval,
            int month,
            int day)
            : base(repeatInterval)
        {
            if (month < 1) { throw new ArgumentOutOfRangeException(nameof(month)); }
            if (month > 12) { throw new ArgumentOutOfRangeException(nameof(month)); }
            if (day < 1) { throw new ArgumentOutOfRangeException(nameof(day)); }
            // The day is not checked against the month's length; the yearly provider clamps it
            // with Math.Min when it builds dates.
            if (day > 31) { throw new ArgumentOutOfRangeException(nameof(day)); }

            Month = month;
            Day = day;
        }

        public YearlyRepeatSettings(int repeatInterval, UserDate date)
            : this(repeatInterval, date.Month, date.Day)
        {
        }

        public override IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings)
            => new YearlyRoutineDateProvider(this, startDate, finishSettings);
    }
}
