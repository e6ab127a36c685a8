/*
 * Checks the shared date and time types: their serialized forms read back as equal values, nulls
 * and day ends are handled, the Rokuyo lookup keeps to its range, and repeat settings yield the
 * right dates. The repeat tests build settings with FromRepeatSettings, turn them into a date
 * provider with a start date and finish settings, then query EnumerateDates, GetDate and
 * LastValidDate.
 */
using System;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Xunit;

namespace Garvivik.Tests.Shared
{
    public class DateTimeTests
    {
        [Fact]
        public void WireFormsReadBackToTheSameValue()
        {
            // The extra 1,234,567 ticks add sub-second precision, so the round trip is checked
            // down to the tick. The string form must equal the decimal text of SerializeToLong.
            var created = new JstClientDateTime(new DateTimeOffset(2026, 12, 13, 23, 59, 59, DateTimeUtil.JstOffset).AddTicks(1_234_567));
            Assert.Equal(created.SerializeToLong().ToString(), created.Serialize<string>());
            Assert.Equal(created, JstClientDateTime.Deserialize(created.Serialize<string>()));

            var date = new UserDate(2026, 12, 13);
            // The date packs into one integer: 2026<<16 is 132,775,936, plus 12<<8 (3,072) plus 13
            // gives 132,779,021, which is written as decimal text.
            Assert.Equal(((2026 << 16) + (12 << 8) + 13).ToString(), date.Serialize<string>());
            Assert.Equal(date, UserDate.Deserialize(date.Serialize<string>()));

            var week = UserWeek.FromDate(date, DayOfWeek.Monday);
            Assert.Equal(week, UserWeek.Deserialize(week.Serialize()));
        }

        [Fact]
        public void EarlierIgnoresAMissingSide()
        {
            UserDate? a = new UserDate(2026, 1, 2), b = new UserDate(2025, 12, 31);
            Assert.Equal(b, DateTimeUtil.Earlier(a, b));
            Assert.Equal(a, DateTimeUtil.Earlier(a, null));
            Assert.Equal(b, DateTimeUtil.Earlier(null, b));
            Assert.Null(DateTimeUtil.Earlier((UserDate?)null, null));
        }

        [Fact]
        public void NextHourNeverStartsOnTheNextDay()
        {
            var morning = DateTimeUtil.NextHourInDay(new UserTime(TimeSpan.FromMinutes(10 * 60 + 15)));
            Assert.Equal(new UserTime(TimeSpan.FromHours(11)), morning.StartAt);
            Assert.Equal(new UserTime(TimeSpan.FromHours(12)), morning.EndAt);

            // From 23:40 the next hour would start at midnight, so the slot is held at 23:00
            // instead.
            var late = DateTimeUtil.NextHourInDay(new UserTime(TimeSpan.FromMinutes(23 * 60 + 40)));
            Assert.Equal(new UserTime(TimeSpan.FromHours(23)), late.StartAt);

            // With a date, a null second argument and 9:00, the start is 10:00 on that date and
            // the returned end is null.
            var (startAt, endAt) = DateTimeUtil.NextHourInDay(new UserDate(2026, 12, 13), null, new UserTime(TimeSpan.FromHours(9)));
            Assert.Equal(new UserDateTime(2026, 12, 13, 10), startAt);
            Assert.Null(endAt);
        }

        [Fact]
        public void RokuyoFollowsTheLunarDateAndItsLeapMonths()
        {
            Assert.Equal(Rokuyo.先勝, new UserDate(2026, 2, 17).GetRokuyo()); // lunar new year, 1/1
            Assert.Equal(Rokuyo.赤口, new UserDate(2025, 7, 25).GetRokuyo()); // leap 6/1 counts as 6/1
            Assert.Equal(Rokuyo.友引, JapaneseCalendarHelper.GetRokuyoOrNull(new UserDate(2026, 3, 19))); // lunar 2/1
            // Year 2100 is outside the lookup's range: GetRokuyoOrNull returns null there, while
            // GetRokuyo throws.
            Assert.Null(JapaneseCalendarHelper.GetRokuyoOrNull(new UserDate(2100, 1, 1)));
            Assert.Throws<ArgumentOutOfRangeException>(() => new UserDate(2100, 1, 1).GetRokuyo());
        }

        /// <summary>
        /// The 5th Friday falls only in some months: the months without one use up a repeat count
        /// but yield no date.
        /// </summary>
        [Fact]
        public void MonthlyFifthFridaySkipsShortMonths()
        {
            // A count of 5 from January covers January to May. Only January and May have a fifth
            // Friday, so two dates come out. Count 2 (February) gives null, and count 6 lies past
            // the limit.
            var settings = RepeatSettingsBase.FromRepeatSettings(0, RepeatType.MonthlyDayOfWeek, 5, (int)DayOfWeeks.Friday);
            var provider = settings.ToDateProvider(new UserDate(2026, 1, 1), new RoutineFinishSettings(RepeatFinishType.Count, 5, null));

            Assert.Equal(new[] { (new UserDate(2026, 1, 30), new RepeatCount(1)), (new UserDate(2026, 5, 29), new RepeatCount(5)) }, provider.EnumerateDates());
            Assert.Null(provider.GetDate(new RepeatCount(2)));
            Assert.Equal((new UserDate(2026, 5, 29), new RepeatCount(5)), provider.LastValidDate);
            Assert.Throws<ArgumentOutOfRangeException>(() => provider.GetDate(new RepeatCount(6)));

            var fourMonths = settings.ToDateProvider(new UserDate(2026, 1, 1), new RoutineFinishSettings(RepeatFinishType.Count, 4, null));
            // With only four counts May is cut off, so the last valid date falls back to count 1
            // in January.
            Assert.Equal((new UserDate(2026, 1, 30), new RepeatCount(1)), fourMonths.LastValidDate);

            // The fifth week needs a day of week, so a null one is rejected. A first argument of
            // 10001 is out of range, while 0 is accepted.
            Assert.Throws<ArgumentNullException>(() => RepeatSettingsBase.FromRepeatSettings(0, RepeatType.MonthlyDayOfWeek, 5, null));
            Assert.Throws<ArgumentOutOfRangeException>(() => RepeatSettingsBase.FromRepeatSettings(10001, RepeatType.Daily, null, null));
        }

        /// <summary>
        /// A yearly routine with an end date stops at the last yearly date on or before it.
        /// </summary>
        [Fact]
        public void YearlyRoutineLastDateStaysWithinTheEndDate()
        {
            var settings = RepeatSettingsBase.FromRepeatSettings(0, RepeatType.Yearly, 3, 15);
            var provider = settings.ToDateProvider(new UserDate(2026, 1, 1), new RoutineFinishSettings(RepeatFinishType.Date, null, new UserDate(2030, 3, 10)));

            // March 15 from 2026 gives counts 1 to 4 for 2026 to 2029. The 2030 date would be five
            // days past the end date, so count 4 is the last and count 5 throws.
            Assert.Equal((new UserDate(2029, 3, 15), new RepeatCount(4)), provider.LastValidDate);
            Assert.Throws<ArgumentOutOfRangeException>(() => provider.GetDate(new RepeatCount(5)));
        }

        /// <summary>
        /// A monthly "2nd Monday" routine with an end date has its last date in the end month.
        /// </summary>
        [Fact]
        public void MonthlyDayOfWeekRoutineLastDateStaysWithinTheEndDate()
        {
            var settings = RepeatSettingsBase.FromRepeatSettings(0, RepeatType.MonthlyDayOfWeek, 2, (int)DayOfWeeks.Monday);
            var provider = settings.ToDateProvider(new UserDate(2026, 1, 1), new RoutineFinishSettings(RepeatFinishType.Date, null, new UserDate(2026, 4, 30)));

            // The second Mondays of January to April are counts 1 to 4, and April's falls before
            // the end date.
            Assert.Equal((new UserDate(2026, 4, 13), new RepeatCount(4)), provider.LastValidDate);
            Assert.Throws<ArgumentOutOfRangeException>(() => provider.GetDate(new RepeatCount(5)));
        }
    }
}
