/*
 * Weekly settings whose DayOfWeek is a single value accepted anywhere from 1 to 127, instead of
 * only one named day. The weekly provider tests days against it with HasFlag, so one setting can
 * cover several weekdays. The value is exposed as RepeatParameter1, and WeeklyRoutineDateProvider
 * produces the dates.
 */
using System;

namespace Garvivik.Shared.Logics
{
    public class WeeklyRepeatSettings : RepeatSettingsBase
    {
        public override RepeatType RepeatType => RepeatType.Weekly;

        public DayOfWeeks DayOfWeek { get; }

        public override int? RepeatParameter1 => (int)DayOfWeek;
        public override int? RepeatParameter2 => null;

        public WeeklyRepeatSettings(int repeatInterval, DayOfWeeks dayOfWeeks) : base(repeatInterval)
        {
            if ((int)dayOfWeeks < 1) { throw new ArgumentOutOfRangeException(nameof(dayOfWeeks)); }
            if ((int)dayOfWeeks > 127) { throw new ArgumentOutOfRangeException(nameof(dayOfWeeks)); }

            DayOfWeek = dayOfWeeks;
        }

        public override IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings)
            => new WeeklyRoutineDateProvider(this, startDate, finishSettings);
    }
}
