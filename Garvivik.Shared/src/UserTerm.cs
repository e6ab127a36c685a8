/*
 * Represents an inclusive range of dates from Start to End. The constructor rejects an End before
 * Start, so every term built by a constructor has at least one day. Count comes from UserDate's
 * day subtraction. The indexer, IndexOf and Contains map between positions and dates by adding
 * days to Start or subtracting Start. Overlap intersects two ranges. Dates are enumerated in order
 * through the nested Enumerator struct, which the public GetEnumerator returns so that foreach
 * does not box it through the interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Garvivik.Shared
{
    [DebuggerDisplay("{ToString()}")]
    public readonly struct UserTerm : IEquatable<UserTerm>, IReadOnlyList<UserDate>
    {
        public UserDate this[int index]
        {
            get
            {
                if (index < 0) { throw new ArgumentOutOfRangeException(); }
                if (index >= Count) { throw new ArgumentOutOfRangeException(); }

                // Index 0 is Start and index Count - 1 is End.
                return Start.AddDays(index);
            }
        }


        /// <summary>
        /// 週に合致する日付でイテレータを作りますわ。
        /// </summary>
        /// <param name="weekNumber">週番号ですわ。
        /// 週は開始日に沿って区切られますの。
        /// </param>
        [Pure]
        public IEnumerable<UserDate> TakeByWeek(int weekNumber)
        {
            // Weeks are counted from Start's weekday, so weekNumber 1 begins seven days after
            // Start. The method yields seven dates whatever End is, and as an iterator it computes
            // them only while being enumerated.
            var userWeekStart = Start.AddDays(weekNumber * 7);
            for (var i = 0; i < 7; i++)
            {
                yield return userWeekStart.AddDays(i);
            }
        }

        public UserDate Start { get; }

        public UserDate End { get; }

        public UserTerm(UserDate start, UserDate end)
        {
            if (start > end)
            {
                throw new ArgumentException(
                    $"終了日は開始日以降に設定してください。({nameof(start)}: {start}, {nameof(end)}: {end})");
            }

            Start = start;
            End = end;
            // Both ends are counted: a Start equal to End gives 1, and a Start one day before End
            // gives 2.
            Count = end - start + 1;
        }

        /// <summary>
        /// A count of 1 gives a one-day term. A count of 0 or less puts the end before the start,
        /// so the other constructor throws ArgumentException.
        /// </summary>
        public UserTerm(UserDate start, int count) : this(start, start.AddDays(count - 1))
        {
        }

        public int Count { get; }

        public static bool operator ==(UserTerm left, UserTerm right) => left.Equals(right);

        public static bool operator !=(UserTerm left, UserTerm right) => !left.Equals(right);

        public override bool Equals(object obj)
        {
            return obj is UserTerm userTerm && Equals(userTerm);
        }

        public override int GetHashCode() => Start.GetHashCode() * 397 ^ End.GetHashCode();

        public override string ToString()
        {
            // Both ends are formatted through UserDate.ToString(format) with a DateTime pattern
            // and joined by two dots.
            return Start.ToString("yyyy-MM-dd") + ".." + End.ToString("yyyy-MM-dd") + "𝓤";
        }

        public bool Equals(UserTerm other) => Start.Equals(other.Start) && End.Equals(other.End);

        /// <summary>
        /// 指定された日付がこの期間の中で何番目にあたるか確認します。
        /// ０から始まる数値ですわ。
        /// </summary>
        /// <param name="date">日付ですわ。</param>
        [Pure]
        public int IndexOf(UserDate date)
        {
            if (date < Start) { return -1; }
            if (date > End) { return -1; }

            // Zero-based: Start gives 0 and End gives Count - 1.
            return date - Start;
        }

        /// <summary>
        /// 指定された日付が、期間内に含まれているか確認しますわ。
        /// </summary>
        /// <param name="date">日付ですわ。</param>
        [Pure]
        public bool Contains(UserDate date) => date >= Start && date <= End;

        /// <summary>
        /// 指定された期間と重複する期間が存在した場合、その期間を算出する。
        /// </summary>
        [Pure]
        public UserTerm? Overlap(UserTerm other)
        {
            // The intersection runs from the later start to the earlier end. When these cross, the
            // ranges share no day and null is returned; ranges that touch on one day give a
            // one-day term.
            var start = UserDate.Later(Start ,other.Start);
            var end = UserDate.Earlier(End ,other.End);

            if (start > end) { return null; }

            return new UserTerm(start, end);
        }

        public struct Enumerator : IEnumerator<UserDate>
        {
            private readonly UserDate _start;
            private readonly UserDate _end;

            /// <summary>
            /// Null before the first MoveNext and after Reset; otherwise the date the enumerator
            /// last moved to.
            /// </summary>
            private UserDate? _current;

            public Enumerator(UserDate start, UserDate end)
            {
                _start = start;
                _end = end;
                _current = null;
            }

            public bool MoveNext()
            {
                // Later calls step one day and report whether the new date is still within _end.
                // Once the end is passed, each further call returns false.
                if (_current != null)
                {
                    _current = _current.Value.AddDays(1);
                    return _current.Value <= _end;
                }

                // The first call returns true without a check, since a constructed term always
                // contains Start.
                _current = _start;
                return true;
            }

            public void Reset()
            {
                _current = null;
            }

            public UserDate Current => _current ?? throw new InvalidOperationException($"Cannot call {nameof(Current)} before {nameof(MoveNext)}.");

            object IEnumerator.Current => Current;

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Returning the struct type lets foreach use it without boxing, while the interface
        /// versions below box the same enumerator.
        /// </summary>
        public Enumerator GetEnumerator() => new Enumerator(Start, End);

        IEnumerator<UserDate> IEnumerable<UserDate>.GetEnumerator() => new Enumerator(Start, End);

        IEnumerator IEnumerable.GetEnumerator() => new Enumerator(Start, End);
    }
}
