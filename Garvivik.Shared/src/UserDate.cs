/*
 * Represents a calendar date as separate year, month and day fields, and checks them on
 * construction by building a DateTime, which throws for dates that do not exist. Arithmetic, day
 * of week and custom formatting go through the private DateTime property, which rebuilds a
 * DateTime from the fields on each use. Day counts use DayNumber, the number of whole days since
 * DateTime.MinValue. Serialization packs the three fields into one uint, with the year in the top
 * 16 bits and the month and day in one byte each. The Try methods check DateTime's range first and
 * return false instead of throwing.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Garvivik.Shared
{
    /// <summary>
    /// ユーザーの言葉として認識される日付です。
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public readonly struct UserDate : IComparable<UserDate>, IEquatable<UserDate>
    {
        /// <summary>
        /// 年。
        /// </summary>
        public ushort Year { get; }

        /// <summary>
        /// 月。
        /// </summary>
        public byte Month { get; }

        /// <summary>
        /// 日。
        /// </summary>
        public byte Day { get; }

        /// <summary>
        /// 変換したDateTime。
        /// </summary>
        private DateTime DateTime
        {
            get
            {
                try
                {
                    return new DateTime(Year, Month, Day, 0, 0, 0, DateTimeKind.Unspecified);
                }
                catch (Exception ex)
                {
                    // The original exception is kept as the inner exception and the field values
                    // are added to the message. A default UserDate has all fields zero, so it
                    // always ends up here, and DayOfWeek, DayNumber, ToString(format) and the Add
                    // methods throw for it.
                    throw new ArgumentOutOfRangeException(
                        $"UserDate から DateTime への変換に失敗しました。Year:{Year} Month:{Month} Day:{Day}", ex);
                }
            }
        }

        public DayOfWeek DayOfWeek => DateTime.DayOfWeek;

        /// <summary>
        /// 創造の儀式は失敗する場合がある。
        /// </summary>
        /// <param name="year">年である。</param>
        /// <param name="month">月である。</param>
        /// <param name="day">日である。</param>
        public UserDate(ushort year, byte month, byte day)
        {
            // Building the DateTime first is what checks the arguments: an invalid month or day
            // throws ArgumentOutOfRangeException before any field is set.
            var dateTime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Unspecified);
            Year = (ushort)dateTime.Year;
            Month = (byte)dateTime.Month;
            Day = (byte)dateTime.Day;
        }

        /// <summary>
        /// 創造の儀式は失敗する場合がある。
        /// </summary>
        /// <param name="year">年である。</param>
        /// <param name="month">月である。</param>
        /// <param name="day">日である。</param>
        public UserDate(int year, int month, int day) : this((ushort)year, (byte)month, (byte)day)
        {

        }

        /// <summary>
        /// <see cref="Garvivik.Shared.UserDate.DayNumber"/>から初期化する。
        /// </summary>
        /// <param name="dayNumber">日通し番号。</param>
        public UserDate(int dayNumber)
        {
            // DayNumber times TicksPerDay gives the midnight of that day, and the cast to long
            // keeps the product from overflowing int. DayNumber 0 gives DateTime.MinValue's date.
            var dateTime = new DateTime((long)dayNumber * TimeSpan.TicksPerDay);
            Year = (ushort)dateTime.Year;
            Month = (byte)dateTime.Month;
            Day = (byte)dateTime.Day;
        }

        public T Serialize<T>() where T : class
        {
            var className = typeof(T);

            if (typeof(T) == typeof(string))
            {
                // Packs the fields into one number: year 1, month 2, day 3 gives 65536 + 512 + 3 =
                // 66051, written in decimal. Month and day each fit in a byte, so packed values
                // sort in the same order as the dates.
                var sum = ((uint)Year << 16) + ((uint)Month << 8) + Day;
                return (T)(object)sum.ToString();
            }

            throw new NotSupportedException($"{className.Name}へのシリアライズはサポートされていません。");
        }
        public uint SerializeToUint()
        {
            // Same packing as Serialize<string>, without the conversion to text.
            return ((uint)Year << 16) + ((uint)Month << 8) + Day;
        }

        /// <summary>
        /// 0001/01/01 からの日数を算出する。
        /// </summary>
        public int DayNumber => (int)(DateTime.Ticks / TimeSpan.TicksPerDay);

        public static UserDate Deserialize(string json)
        {
            // uint.Parse throws for text that is not a non-negative integer. The masks below undo
            // the packing, so 66051 gives day 3, month 2 and year 1, and the constructor rejects
            // combinations that are not real dates.
            var sum = uint.Parse(json);
            var day = sum & 0xFF;
            var month = (sum >> 8) & 0xFF;
            var year = (sum >> 16) & 0xFFFF;
            return new UserDate(year: (ushort)year, month: (byte)month, day: (byte)day);
        }

        public static UserDate Deserialize(uint code)
        {
            // Same unpacking as the string overload, taking the packed number directly.
            var day = code & 0xFF;
            var month = (code >> 8) & 0xFF;
            var year = (code >> 16) & 0xFFFF;
            return new UserDate(year: (ushort)year, month: (byte)month, day: (byte)day);
        }

        public static bool operator ==(UserDate left, UserDate right) => left.Equals(right);

        public static bool operator !=(UserDate left, UserDate right) => !left.Equals(right);

        public static bool operator <(UserDate left, UserDate right) => left.CompareTo(right) < 0;

        public static bool operator <=(UserDate left, UserDate right) => left.CompareTo(right) <= 0;

        public static bool operator >(UserDate left, UserDate right) => left.CompareTo(right) > 0;

        public static bool operator >=(UserDate left, UserDate right) => left.CompareTo(right) >= 0;

        /// <summary>
        /// Difference in days, positive when left is later; two consecutive dates give later -
        /// earlier = 1.
        /// </summary>
        public static int operator -(UserDate left, UserDate right) => left.DayNumber - right.DayNumber;

        public override bool Equals(object obj)
        {
            return obj is UserDate userDate && Equals(userDate);
        }

        public override int GetHashCode()
        {
            // XOR of the three fields: equal dates give equal hashes, while different dates can
            // share one.
            return Year.GetHashCode() ^ Month.GetHashCode() ^ Day.GetHashCode();
        }

        public override string ToString()
        {
            return $"{Year:0000}-{Month:00}-{Day:00}𝓤";
        }

        public string ToString(string format)
        {
            return DateTime.ToString(format);
        }

        public int CompareTo(UserDate other)
        {
            // Comparing year, then month, then day matches calendar order and agrees with Equals.
            var yearComparison = Year.CompareTo(other.Year);
            if (yearComparison != 0) { return yearComparison; }

            var monthComparison = Month.CompareTo(other.Month);
            if (monthComparison != 0) { return monthComparison; }

            return Day.CompareTo(other.Day);
        }

        [Pure]
        public bool Equals(UserDate other) => Year == other.Year && Month == other.Month && Day == other.Day;

        [Pure]
        public UserWeek ToWeek(DayOfWeek headDayOfWeek) => UserWeek.FromDate(this, headDayOfWeek);

        public UserMonth ToMonth() => new UserMonth(Year, Month);

        [Pure]
        public UserDate AddYears(int years)
        {
            // DateTime.AddYears moves February 29 to February 28 when the target year has no leap
            // day, so the result is still a real date.
            var date = DateTime.AddYears(years);
            return new UserDate(date.Year, date.Month, date.Day);
        }

        [Pure]
        public bool TryAddYears(int years, out UserDate userDate)
        {
            // Only the year can leave DateTime's range when adding years, so checking the target
            // year against DateTime.MinValue.Year and MaxValue.Year is enough. AddYears would
            // otherwise throw.
            var y = DateTime.Year + years;

            // まずはDateIme.MinValue、DateIme.MaxValueをオーバーしないか確認
            if (y < DateTime.MinValue.Year || y > DateTime.MaxValue.Year)
            {
                // On failure the out value is the date of DayNumber 0, not a result; callers must
                // check the return value.
                userDate = new UserDate(0);
                return false;
            }

            var date = DateTime.AddYears(years);
            userDate = new UserDate(date.Year, date.Month, date.Day);
            return true;
        }

        [Pure]
        public UserDate AddMonths(int months)
        {
            var date = DateTime.AddMonths(months);
            return new UserDate(date.Year, date.Month, date.Day);
        }

        [Pure]
        public bool TryAddMonths(int months, out UserDate userDate)
        {
            // Computes the target year and month without calling DateTime. For month 11 plus 3
            // months, y is Year + (11 + 3 - 1) / 12 = Year + 1 and m is 14 % 12 = 2; a remainder
            // of 0 stands for month 12.
            var y = DateTime.Year + (DateTime.Month + months - 1) / 12;
            var m = (DateTime.Month + months) % 12;
            if (m == 0) { m = 12; }

            // まずはDateIme.MinValue、DateIme.MaxValueをオーバーしないか確認
            if (y < DateTime.MinValue.Year ||
                y > DateTime.MaxValue.Year ||
                (y == DateTime.MinValue.Year && m < DateTime.MinValue.Month) ||
                (y == DateTime.MaxValue.Year && m > DateTime.MaxValue.Month) ||
                (y == DateTime.MinValue.Year && m == DateTime.MinValue.Month && DateTime.Day < DateTime
                     .MinValue.Day) ||
                (y == DateTime.MaxValue.Year && m == DateTime.MaxValue.Month && DateTime.Day > DateTime
                     .MaxValue.Day))
            {
                userDate = new UserDate(0);
                return false;
            }

            // Like AddYears, AddMonths moves the day back to the last day of the target month when
            // needed: day 31 plus one month into a 30-day month gives day 30.
            var date = DateTime.AddMonths(months);
            userDate = new UserDate(date.Year, date.Month, date.Day);
            return true;
        }

        [Pure]
        public UserDate AddDays(int days)
        {
            var date = DateTime.AddDays(days);
            return new UserDate(date.Year, date.Month, date.Day);
        }

        [Pure]
        public bool TryAddDays(int days, out UserDate userDate)
        {
            // Works in ticks so that the range test happens before any DateTime is built. The
            // start is a midnight, so adding whole days keeps the result at midnight.
            var t = DateTime.Ticks + TimeSpan.FromDays(days).Ticks;

            // まずはDateIme.MinValue、DateIme.MaxValueをオーバーしないか確認
            if (t < DateTime.MinValue.Ticks || t > DateTime.MaxValue.Ticks)
            {
                userDate = new UserDate(0);
                return false;
            }

            var date = new DateTime(t);
            userDate = new UserDate(date.Year, date.Month, date.Day);
            return true;
        }

        [Pure]
        public UserDateTime Add(UserTime userTime)
        {
            // Adds the time's seconds to this date's midnight. A UserTime of one day or more, or a
            // negative one, lands on another date.
            return new UserDateTime(DateTime.Add(userTime.TimeSpan));
        }

        [Pure]
        public UserDateTime ToUserDateTime() => new UserDateTime(Year, Month, Day);

        /// <summary>
        /// Together these span DateTime's full range of dates, from DateTime.MinValue's date to
        /// DateTime.MaxValue's date.
        /// </summary>
        public static readonly UserDate MinValue =
            new UserDate(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day);

        public static readonly UserDate MaxValue =
            new UserDate(DateTime.MaxValue.Year, DateTime.MaxValue.Month, DateTime.MaxValue.Day);

        public static readonly UserDate CalendarFirstDate = new UserDate(1900, 1, 1);
        public static readonly UserDate CalendarLastDate = new UserDate(2120, 12, 31);

        /// <summary>
        /// On equal dates, Earlier and Later both return d1.
        /// </summary>
        public static UserDate Earlier(UserDate d1, UserDate d2) => d1 > d2 ? d2 : d1;
        /// <summary>
        /// A null argument counts as absent, so the other value is returned; the result is null
        /// only when both are null.
        /// </summary>
        public static UserDate? Earlier(UserDate? d1, UserDate? d2) =>
            d1.HasValue ? d2.HasValue
                            ? Earlier(d1.Value, d2.Value)
                            : d1
                : d2;
        public static UserDate Later(UserDate d1, UserDate d2) => d1 < d2 ? d2 : d1;
    }
}
