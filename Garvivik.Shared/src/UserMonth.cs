/*
 * Represents a year and month, checked on construction by building the first day of that month as
 * a DateTime. Date, FirstDate, LastDate and Term build UserDate and UserTerm values on demand.
 * Month arithmetic runs on the private first-of-month DateTime, so no day clamping can shift the
 * month. The Try variants delegate to UserDate's Try methods from day 1 and return false when the
 * result would leave DateTime's range.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Garvivik.Shared
{
    /// <summary>
    /// ユーザーの言葉として認識される年月でっす。
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public readonly struct UserMonth : IComparable<UserMonth>, IEquatable<UserMonth>
    {
        /// <summary>
        /// 年。
        /// </summary>
        public ushort Year { get; }

        /// <summary>
        /// 月。
        /// </summary>
        public byte Month { get; }

        public UserDate FirstDate => Date(1);

        /// <summary>
        /// DaysInMonth accounts for leap years, so the last day of February is 28 or 29.
        /// </summary>
        public UserDate LastDate => new UserDate(Year, Month, DateTime.DaysInMonth(Year, Month));

        /// <summary>
        /// The term covers every day of the month, so its Count equals the number of days in the
        /// month.
        /// </summary>
        public UserTerm Term => new UserTerm(FirstDate, LastDate);

        /// <summary>
        /// 変換したDateTime。
        /// </summary>
        private DateTime DateTime => new DateTime(Year, Month, 1, 0, 0, 0, DateTimeKind.Unspecified);

        /// <summary>
        /// 創造の儀式は失敗する場合がある。
        /// </summary>
        /// <param name="year">年である。</param>
        /// <param name="month">月である。</param>
        public UserMonth(ushort year, byte month)
        {
            // Building the DateTime throws ArgumentOutOfRangeException for a month of 0 or above
            // 12, or for a year outside DateTime's range.
            var dateTime = new DateTime(year, month, 1, 0, 0, 0, DateTimeKind.Unspecified);
            Year = (ushort)dateTime.Year;
            Month = (byte)dateTime.Month;
        }

        /// <summary>
        /// 創造の儀式は失敗する場合がある。
        /// </summary>
        /// <param name="year">年である。</param>
        /// <param name="month">月である。</param>
        public UserMonth(int year, int month) : this((ushort)year, (byte)month)
        {

        }

        /// <summary>
        /// <see cref="Garvivik.Shared.UserDate.DayNumber"/>から初期化する。
        /// </summary>
        /// <param name="dayNumber">日通し番号。</param>
        public UserMonth(int dayNumber)
        {
            // Takes the month that contains the given day number and drops the day, so every day
            // number within one month gives an equal value.
            var dateTime = new DateTime((long)dayNumber * TimeSpan.TicksPerDay);
            Year = (ushort)dateTime.Year;
            Month = (byte)dateTime.Month;
        }

        public static bool operator ==(UserMonth left, UserMonth right) => left.Equals(right);

        public static bool operator !=(UserMonth left, UserMonth right) => !left.Equals(right);

        public static bool operator <=(UserMonth left, UserMonth right) => left.CompareTo(right) <= 0;

        public static bool operator >=(UserMonth left, UserMonth right) => left.CompareTo(right) >= 0;

        /// <summary>
        /// Whole-month difference: month 2 of the next year minus month 11 gives 12 + (2 - 11) = 3.
        /// </summary>
        public static int operator -(UserMonth left, UserMonth right) =>
            (left.Year - right.Year) * 12 + (left.Month - right.Month);

        public override bool Equals(object obj)
        {
            return obj is UserMonth userDate && Equals(userDate);
        }

        public override int GetHashCode()
        {
            // XOR of year and month hashes: equal values give equal hashes.
            return Year.GetHashCode() ^ Month.GetHashCode();
        }

        public override string ToString()
        {
            return $"{Year:0000}-{Month:00}𝓤";
        }

        public int CompareTo(UserMonth other)
        {
            var yearComparison = Year.CompareTo(other.Year);
            if (yearComparison != 0) { return yearComparison; }

            return Month.CompareTo(other.Month);
        }

        [Pure]
        public bool Equals(UserMonth other) => Year == other.Year && Month == other.Month;

        [Pure]
        public UserMonth AddYears(int years)
        {
            var date = DateTime.AddYears(years);
            return new UserMonth(date.Year, date.Month);
        }

        [Pure]
        public UserMonth AddMonths(int months)
        {
            // Starting from day 1 means the result is exactly months away, and a negative argument
            // moves backward.
            var date = DateTime.AddMonths(months);
            return new UserMonth(date.Year, date.Month);
        }

        [Pure]
        public bool TryAddYears(int years, out UserMonth userMonth)
        {
            // Day 1 is used so that the date step cannot spill into another month.
            var userDate = new UserDate(Year, Month, (byte)1);

            if (!userDate.TryAddYears(years, out var result))
            {
                // On failure the out value is the month that contains day number 0, not a result.
                userMonth = new UserMonth(0);
                return false;
            }

            userMonth = result.ToMonth();
            return true;
        }

        [Pure]
        public bool TryAddMonths(int months, out UserMonth userMonth)
        {
            var userDate = new UserDate(Year, Month, (byte)1);
            
            if (!userDate.TryAddMonths(months, out var result))
            {
                userMonth = new UserMonth(0);
                return false;
            }

            userMonth = result.ToMonth();
            return true;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the day does not exist in this month, such as
        /// Date(30) for February.
        /// </summary>
        public UserDate Date(byte date) => new UserDate(Year, Month, date);
    }
}
