/*
 * Represents a timed schedule period by keeping the dates in the base class and the times of day
 * here.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class ScheduleTerm : ScheduleTermBase
    {
        /// <summary>
        /// The start date of Dates plus StartTime gives the full start.
        /// </summary>
        public override UserDateTime StartsAt => Dates.Start.Add(StartTime);

        public override UserDateTime EndsAt => Dates.End.Add(EndTime);

        /// <summary>
        /// ユーザーのタイムゾーンでの開始時刻
        /// </summary>
        public UserTime StartTime { get; }

        /// <summary>
        /// ユーザーのタイムゾーンでの終了時刻
        /// </summary>
        public UserTime EndTime { get; }

        /// <summary>
        /// The base receives only the dates, while the times of day are stored separately.
        /// </summary>
        public ScheduleTerm(UserDateTime start, UserDateTime end) : base(new UserTerm(start.Date, end.Date))
        {
            StartTime = start.TimeOfDay;
            EndTime = end.TimeOfDay;
        }
    }
}
