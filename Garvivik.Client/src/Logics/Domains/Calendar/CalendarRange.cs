using Garvivik.Shared;
using System;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// A display range made of whole weeks. Both ends must start their week on the same day, so
    /// that Term runs from the first day of Start to the last day of End.
    /// </summary>
    public readonly struct CalendarRange
    {
        /// <summary>
        ///     開始週。
        /// </summary>
        public UserWeek Start { get; }

        /// <summary>
        ///     終了週。
        /// </summary>
        public UserWeek End { get; }

        /// <summary>
        ///     表示中カレンダーの期間。
        /// </summary>
        /// <value>
        ///     期間。
        /// </value>
        public UserTerm Term => new UserTerm(this.Start.Term.Start, this.End.Term.End);


        /// <summary>
        ///     <see cref="CalendarRange" />構造体を初期化する。
        /// </summary>
        /// <param name="start">
        ///     表示期間中の始まり
        /// </param>
        /// <param name="end">
        ///     表示期間中の終わり。
        /// </param>
        public CalendarRange(UserWeek start, UserWeek end)
        {
            // Mixed week heads would give a term whose ends do not line up with one week grid.
            if (start.HeadDayOfWeek != end.HeadDayOfWeek) {
                throw new ArgumentException("HeadDayOfWeek が同一じゃないです");
            }

            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Each date is widened to its whole week, so the resulting Term can start before start and
        /// end after end.
        /// </summary>
        public CalendarRange(DayOfWeek headDayOfWeek, UserDate start, UserDate end)
            : this(start.ToWeek(headDayOfWeek), end.ToWeek(headDayOfWeek))
        {
        }
    }
}
