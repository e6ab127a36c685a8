/*
 * Pairs a start and an end time. The FromNextHour overloads fill in any missing dates from the
 * application clock's current date. They then let DateTimeUtil.NextHourInDay pick the times from
 * the current time of day.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 編集画面の初期日時、または編集画面との予定の受け渡しを行う。
    /// </summary>
    public readonly struct EditorScheduleTerm
    {
        public EditorScheduleTerm(UserDateTime startsAt, UserDateTime endsAt)
        {
            StartsAt = startsAt;
            EndsAt = endsAt;
        }

        public UserDateTime StartsAt { get; }

        public UserDateTime EndsAt { get; }

        public static EditorScheduleTerm FromNextHour()
        {
            return FromNextHourCore(null, null);
        }

        public static EditorScheduleTerm FromNextHour(UserDate date)
        {
            return FromNextHourCore(date, null);
        }

        /// <summary>
        /// Keeps the term's start and end dates but discards its times.
        /// </summary>
        public static EditorScheduleTerm FromNextHour(EditorScheduleTerm term)
        {
            return FromNextHourCore(term.StartsAt.Date, term.EndsAt.Date);
        }

        private static EditorScheduleTerm FromNextHourCore(UserDate? startDate, UserDate? endDate)
        {
            var now = GarvivikApplication.Current.Clock.Now();
            var (startsAt, endsAt) =
                DateTimeUtil.NextHourInDay(startDate ?? now.UserDate, endDate ?? startDate ?? now.UserDate, now.UserTime);
            return new EditorScheduleTerm(startsAt, endsAt);
        }
    }
}
