/*
 * Holds an optional start and end time; IsEmpty is true only when both are absent. FromNextHour
 * builds a term from DateTimeUtil.NextHourInDay, taking the given date or today and always the
 * current user time.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public readonly struct TaskTerm
    {
        public UserDateTime? StartsAt { get; }

        public UserDateTime? EndsAt { get; }

        public bool IsEmpty => !StartsAt.HasValue && !EndsAt.HasValue;

        public TaskTerm(UserDateTime? startsAt, UserDateTime? endsAt)
        {
            StartsAt = startsAt;
            EndsAt = endsAt;
        }

        public static TaskTerm FromNextHour() => FromNextHourCore(null);

        public static TaskTerm FromNextHour(UserDate date) => FromNextHourCore(date);

        private static TaskTerm FromNextHourCore(UserDate? date)
        {
            var clockNow = GarvivikApplication.Current.Clock.Now();
            var (startsAt, endsAt) = DateTimeUtil.NextHourInDay(date ?? clockNow.UserDate, clockNow.UserTime);
            return new TaskTerm(startsAt, endsAt);
        }
    }
}
