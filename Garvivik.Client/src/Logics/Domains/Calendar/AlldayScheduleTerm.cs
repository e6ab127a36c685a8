/*
 * Models an all-day term. The base keeps the start and end dates as a UserTerm, and StartsAt and
 * EndsAt convert those dates to date-times each time they are read.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 終日の予定の日時を表現します。
    /// </summary>
    public class AlldayScheduleTerm : ScheduleTermBase
    {
        public override UserDateTime StartsAt => Dates.Start.ToUserDateTime();

        public override UserDateTime EndsAt => Dates.End.ToUserDateTime();


        public AlldayScheduleTerm(UserDate start, UserDate end) : base(new UserTerm(start, end))
        {
        }
    }
}
