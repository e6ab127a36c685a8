using System;
using System.Globalization;

namespace Garvivik.Shared.Logics
{
    /// <summary>
    /// Japanese calendar lookups for calendar cells and lists.
    /// </summary>
    public static class JapaneseCalendarHelper
    {
        private static readonly JapaneseLunisolarCalendar _lunisolar = new JapaneseLunisolarCalendar();

        /// <summary>
        /// The rokuyo of a day: (lunar month + lunar day) mod 6 counts 大安, 赤口, 先勝, 友引, 先負,
        /// 仏滅 from 0; a leap month counts as the month it repeats. Throws outside the range of
        /// the lunisolar calendar.
        /// </summary>
        public static Rokuyo GetRokuyo(this UserDate date)
            => GetRokuyoOrNull(date) ?? throw new ArgumentOutOfRangeException(nameof(date), date, "The lunisolar calendar does not cover this date.");

        /// <summary>
        /// Null outside the range of the lunisolar calendar.
        /// </summary>
        public static Rokuyo? GetRokuyoOrNull(UserDate date)
        {
            var day = new DateTime(date.Year, date.Month, date.Day);
            if (day < _lunisolar.MinSupportedDateTime || day > _lunisolar.MaxSupportedDateTime)
                return null;

            var month = _lunisolar.GetMonth(day);
            var leapMonth = _lunisolar.GetLeapMonth(_lunisolar.GetYear(day), _lunisolar.GetEra(day));
            if (leapMonth > 0 && month >= leapMonth)
                month--;

            // Rokuyo numbers 先勝 from 0, two steps after 大安.
            return (Rokuyo)((month + _lunisolar.GetDayOfMonth(day) + 4) % 6);
        }
    }
}
