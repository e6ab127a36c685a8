/*
 * Holds the repeat interval shared by every repeat type and rebuilds a typed settings object from
 * a stored interval, type and two optional parameters. Each concrete type reports its own type and
 * parameters. It also builds the matching date provider from a start date and finish settings.
 */
namespace Garvivik.Shared.Logics
{
    using System;

    public abstract class RepeatSettingsBase : IRepeatSettings
    {
        public int RepeatInterval { get; }

        public abstract RepeatType RepeatType { get; }
        public abstract int? RepeatParameter1 { get; }
        public abstract int? RepeatParameter2 { get; }

        public abstract IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings);

        /// <summary>
        /// The providers step by RepeatInterval + 1 units, so 0 means every unit. Values outside 0
        /// to 10000 throw ArgumentOutOfRangeException.
        /// </summary>
        protected RepeatSettingsBase(int repeatInterval)
        {
            if (repeatInterval < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(repeatInterval));
            }

            if (repeatInterval > 10000)
            {
                throw new ArgumentOutOfRangeException(nameof(repeatInterval));
            }

            this.RepeatInterval = repeatInterval;
        }

        /// <summary>
        /// Picks the settings class from repeatType. A type that uses parameters throws
        /// ArgumentNullException when a required one is null, and an unknown type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static IRepeatSettings FromRepeatSettings(int repeatInterval, RepeatType repeatType, int? repeatParameter1, int? repeatParameter2)
        {
            switch (repeatType)
            {
                case RepeatType.Daily:
                    // Daily ignores both parameters.
                    return new DailyRepeatSettings(repeatInterval);
                case RepeatType.Weekly:
                    if (repeatParameter1 == null)
                    {
                        throw new ArgumentNullException(nameof(repeatParameter1));
                    }

                    // Parameter 1 is cast to DayOfWeeks.
                    return new WeeklyRepeatSettings(repeatInterval, (DayOfWeeks)(repeatParameter1.Value));
                case RepeatType.MonthlyDay:
                    if (repeatParameter1 == null)
                    {
                        throw new ArgumentNullException(nameof(repeatParameter1));
                    }

                    return new MonthlyDayRepeatSettings(repeatInterval, repeatParameter1.Value);
                case RepeatType.MonthlyDayOfWeek:
                    if (repeatParameter1 == null)
                    {
                        throw new ArgumentNullException(nameof(repeatParameter1));
                    }
                    if (repeatParameter2 == null)
                    {
                        throw new ArgumentNullException(nameof(repeatParameter2));
                    }
                    // Parameter 1 is passed as a plain number and parameter 2 is cast to
                    // DayOfWeeks; the reverse weekday case below uses the same layout.
                    return new MonthlyDayOfWeekRepeatSettings(repeatInterval, repeatParameter1.Value, (DayOfWeeks)repeatParameter2.Value);
                case RepeatType.Yearly:
                    if (repeatParameter1 == null)
                    {
                        throw new ArgumentNullException(nameof(repeatParameter1));
                    }
                    if (repeatParameter2 == null)
                    {
                        throw new ArgumentNullException(nameof(repeatParameter2));
                    }
                    // Both parameters are passed as plain integers.
                    return new YearlyRepeatSettings(repeatInterval, repeatParameter1.Value, repeatParameter2.Value);
                case RepeatType.MonthlyReverseDayOfWeek:
                    if (repeatParameter1 == null)
                    {
                        throw new ArgumentNullException(nameof(repeatParameter1));
                    }
                    if (repeatParameter2 == null)
                    {
                        throw new ArgumentNullException(nameof(repeatParameter2));
                    }
                    return new MonthlyReverseDayOfWeekRepeatSettings(repeatInterval, repeatParameter1.Value, (DayOfWeeks)repeatParameter2.Value);
                default:
                    throw new ArgumentOutOfRangeException(nameof(repeatType));
            }
        }
    }
}
