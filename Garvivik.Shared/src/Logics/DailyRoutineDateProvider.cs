/*
 * Computes the dates of a routine that repeats every (RepeatInterval + 1) days from its start
 * date, so repetition n falls (RepeatInterval + 1) × (n − 1) days after the start. It can list
 * dates in order until the finish settings stop it, return the date for one repetition number, and
 * count how many repetitions fit up to a given date.
 */
namespace Garvivik.Shared.Logics
{
    using System;
    using System.Collections.Generic;

    public class DailyRoutineDateProvider : RoutineDateProviderBase<DailyRepeatSettings>
    {
        public DailyRoutineDateProvider(DailyRepeatSettings typedRepeatSettings, UserDate repeatStartsOn, IRoutineFinishSettings finishSettings)
            : base(typedRepeatSettings, repeatStartsOn, finishSettings)
        {
        }

        protected override IEnumerable<(UserDate? Date, RepeatCount Count)> EnumerateDatesCore(IRoutineFinishSettings finishSettings)
        {
            var count = new RepeatCount(1);
            while (true)
            {
                // When TryAddDays fails, the sequence just ends instead of throwing.
                if (!RepeatStartsOn.TryAddDays((TypedRepeatSettings.RepeatInterval + 1) * (count.Value - 1), out var date))
                {
                    yield break;
                }
                if (finishSettings.IsOver(date) || finishSettings.IsOver(count))
                {
                    yield break;
                }
                yield return (date, count);
                count++;
            }
        }

        protected override UserDate? GetDateCore(RepeatCount count)
        {
            return RepeatStartsOn.AddDays((TypedRepeatSettings.RepeatInterval + 1) * (count.Value - 1));
        }

        protected override RepeatCount? GetMaxRepeatCountCore(UserDate maxDate)
        {
            // Float division rounded up: starting on day 10 with interval 2 and a maxDate of day
            // 16 gives ceil(7 / 3) = 3, for days 10, 13 and 16.
            return RepeatCount.CreateOrNull((int)Math.Ceiling((float)((maxDate.DayNumber - RepeatStartsOn.DayNumber + 1) / (TypedRepeatSettings.RepeatInterval + 1f))));
        }
    }
}
