/*
 * Represents a week as a week number paired with the weekday that starts it, mapping between that
 * pair and UserDate day numbers: FromDate finds the week containing a date, BeginningDayOfWeek
 * inverts it, and the indexer and Term derive the seven days from that start. Week number 0 is
 * rejected by the constructor and appears only in default(UserWeek).
 */
using System;
using System.Diagnostics;

namespace Garvivik.Shared
{
    /// <summary>
    /// Garvivikの週を表す構造体です。
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public readonly struct UserWeek : IComparable<UserWeek>, IEquatable<UserWeek> // note: IEquatable<T> と IComparable<T> を実装する。
    {
        public int WeekNumber { get; }
        public DayOfWeek HeadDayOfWeek { get; }

        public UserDate this[int day]
        {
            get
            {
                // Offsets 0 through 6 cover the week; 0 returns BeginningDayOfWeek itself.
                if (day<0 || day>6)
                    throw new ArgumentOutOfRangeException(nameof(day));
                return BeginningDayOfWeek.AddDays(day);
            }
        }

        public UserDate BeginningDayOfWeek
        {
            get
            {
                if (WeekNumber == 0)
                    return default;
                // h is 0 for a Sunday start and 7 minus the weekday otherwise, e.g. 6 for Monday
                // and 1 for Saturday.
                int h = (7 - (int)HeadDayOfWeek) % 7;
                // Example: week 1 with a Sunday start begins at day number 7 - 1 = 6; with a
                // Monday start it begins at 7 - 7 = 0.
                return new UserDate(WeekNumber * 7 - (h + 1));
            }
        }

        public UserTerm Term
        {
            get => new UserTerm(BeginningDayOfWeek, BeginningDayOfWeek.AddDays(6));
        }

        public UserWeek(int weekNumber, DayOfWeek headDayOfWeek)
        {
            if (weekNumber == 0)
                throw new ArgumentOutOfRangeException(nameof(weekNumber));
            this.HeadDayOfWeek = headDayOfWeek;
            this.WeekNumber = weekNumber;
        }

        public static UserWeek FromDate(UserDate date, DayOfWeek headDayOfWeek)
        {
            int h = (7 - (int)headDayOfWeek) % 7;
            // Inverse of BeginningDayOfWeek: with a Sunday start, day numbers 6 through 12 give
            // (7..13)/7 = 1 and day 13 gives 2; a sum below 7 gives week 0, which the constructor
            // rejects.
            return new UserWeek((date.DayNumber + (h + 1)) / 7, headDayOfWeek);
        }

        public static UserWeek Deserialize(string str)
        {
            // Splits into at most two parts; input without a slash leaves one part and arr[1]
            // throws, and int.Parse throws on non-numeric text.
            string[] arr = str.Split(new char[] { '/' }, 2);
            return new UserWeek(int.Parse(arr[0]), (DayOfWeek)int.Parse(arr[1]));
        }

        #region operators

        public static bool operator <=(UserWeek left, UserWeek right)
        {
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >=(UserWeek left, UserWeek right)
        {
            return left.CompareTo(right) >= 0;
        }

        public override bool Equals(object obj)
        {
            return obj is UserWeek wk && Equals(wk);
        }

        public override int GetHashCode() => this.WeekNumber ^ (int)this.HeadDayOfWeek;

        public override string ToString() => $"{this.Term.Start.ToString("yyyy-MM-dd")}({this.HeadDayOfWeek.ToString().Substring(0, 3)}).." + $"{this.Term.End.ToString("MM-dd")}𝓤";

        // note: これ以降、全メソッドは net461 未満との互換のために public 明示

        #endregion

        #region privates

        public int CompareTo(UserWeek other)
        {
            int c;
            if ((c = WeekNumber.CompareTo(other.WeekNumber)) != 0)
                return c;
            // Weeks with equal numbers but different start days order by the enum value, Sunday
            // (0) first.
            return ((int)HeadDayOfWeek).CompareTo((int)other.HeadDayOfWeek);
        }

        public bool Equals(UserWeek other)
        {
            return WeekNumber == other.WeekNumber && HeadDayOfWeek == other.HeadDayOfWeek;
        }
        #endregion

        public string Serialize()
        {
            return $"{WeekNumber}/{(int)HeadDayOfWeek}";
        }

        /// <summary>
        /// Shifts by whole weeks and keeps the start day; a sum of 0 throws from the constructor.
        /// </summary>
        public UserWeek Add(int week) => new UserWeek(WeekNumber + week, HeadDayOfWeek);

        /// <summary>
        /// 指定した週のうち、より昔の週を返します。
        /// </summary>
        /// <param name="w1">比較する週</param>
        /// <param name="w2">比較する週</param>
        public static UserWeek Earlier(UserWeek w1, UserWeek w2) => w1 <= w2 ? w1 : w2;

        /// <summary>
        /// 指定した週のうち、より新しい週を返します。
        /// </summary>
        /// <param name="w1">比較する週</param>
        /// <param name="w2">比較する週</param>
        public static UserWeek Later(UserWeek w1, UserWeek w2) => w1 >= w2 ? w1 : w2;
    }
}
