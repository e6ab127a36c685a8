/*
 * Abstract base for schedule periods that stores the date range in the user's time zone, while
 * each subclass decides how StartsAt and EndsAt are built from it.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 予定の期間を表す類の抽象クラスです。
    /// 終日予定と時間帯指定予定とで継承クラスが別れています。
    /// </summary>
    public abstract class ScheduleTermBase
    {
        /// <summary>
        /// ユーザーのタイムゾーンでの始まりのUserDateTime
        /// </summary>
        public abstract UserDateTime StartsAt { get; }

        /// <summary>
        /// ユーザーのタイムゾーンでの終わりのUserDateTime
        /// </summary>
        public abstract UserDateTime EndsAt { get; }

        /// <summary>
        /// ユーザーのタイムゾーンでの日付
        /// </summary>
        public UserTerm Dates { get; }

        /// <summary>
        /// The constructor is protected, so only subclasses can set Dates, and the value never
        /// changes afterwards.
        /// </summary>
        protected ScheduleTermBase(UserTerm dates)
        {
            Dates = dates;
        }
    }
}
