/*
 * Identifies a block of 15 consecutive weeks by the week number at its start plus the day a week
 * begins on, so any week inside a block yields the same id. Previous and Next step a whole block.
 * FromDate builds the id for a date from the user's head-day preference. Weeks lists the block's
 * weeks on first use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Calendar
{
    /// <summary>
    /// <see cref="CalendarAdornerContainer"/>のIDとして使用できる、比較可能な構造体です。
    /// </summary>
    [DebuggerDisplay("ID: {WeekNumber}")]
    public struct CalendarAdornerContainerId : IEquatable<CalendarAdornerContainerId>
    {
        /// <summary>
        /// Block size; the constructor's rounding and the steps of Previous and Next both depend on
        /// it.
        /// </summary>
        private static readonly int _weeksInContainer = 15;

        private readonly int _weekNumber;

        private readonly DayOfWeek _headDayOfWeek;

        private IReadOnlyList<UserWeek>? _weeks;

        public int WeekNumber => _weekNumber;

        /// <summary>
        /// The start is already a multiple of 15, so subtracting 15 lands on the previous block's
        /// start, e.g. 30 gives 15.
        /// </summary>
        public CalendarAdornerContainerId Previous => new(_weekNumber - _weeksInContainer, _headDayOfWeek);

        public CalendarAdornerContainerId Next => new(_weekNumber + _weeksInContainer, _headDayOfWeek);

        public IReadOnlyList<UserWeek> Weeks
        {
            get
            {
                // A lambda inside a struct cannot use instance fields, so the field is copied into
                // a local first.
                var headDayOfWeek = _headDayOfWeek;
                // Start 30 lists weeks 30 through 44. The cache lives in this struct value only,
                // so a copy taken before the first access builds its own list.
                return _weeks ??= Enumerable.Range(_weekNumber, _weeksInContainer).Select(i => new UserWeek(i, headDayOfWeek)).ToArray();
            }
        }

        /// <summary>
        /// <see cref="CalendarAdornerContainerId"/>の新しいインスタンスを生成します。
        /// </summary>
        /// <param name="weekNumber">当該コンテナで最初のIDとして表す週。</param>
        /// <param name="headDayOfWeek">週がどの時点から始まるかを表す<see cref="DayOfWeek"/>。</param>
        public CalendarAdornerContainerId(int weekNumber, DayOfWeek headDayOfWeek)
        {
            _headDayOfWeek = headDayOfWeek;
            // Rounds down to the block start, e.g. week 37 gives 30; negative weeks also round
            // down, so week -7 gives -15.
            _weekNumber = weekNumber - ((weekNumber % _weeksInContainer) + _weeksInContainer) % _weeksInContainer;
            _weeks = null;
        }

        public bool Equals(CalendarAdornerContainerId other)
        {
            return _weekNumber == other._weekNumber
                && _headDayOfWeek == other._headDayOfWeek;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null) { return false; }
            return obj is CalendarAdornerContainerId id && Equals(id);
        }

        /// <summary>
        /// Uses only the week number while Equals also compares the head day; this stays consistent
        /// because equal ids always share the week number.
        /// </summary>
        public override int GetHashCode() => _weekNumber;

        public static bool operator ==(CalendarAdornerContainerId left, CalendarAdornerContainerId right) => left.Equals(right);

        public static bool operator !=(CalendarAdornerContainerId left, CalendarAdornerContainerId right) => !(left == right);

        /// <summary>
        /// 指定した日付を含む有効な<see cref="CalendarAdornerContainerId"/>を生成します。
        /// </summary>
        /// <param name="date">ID生成に使用する日付。</param>
        /// <returns>生成された<see cref="CalendarAdornerContainerId"/>。</returns>
        public static CalendarAdornerContainerId FromDate(UserDate date)
        {
            // The head day comes from the current user preference, so the same date can yield a
            // different id after that preference changes.
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();
            return new(date.ToWeek(headDayOfWeek).WeekNumber, headDayOfWeek);
        }
    }
}
