/*
 * Produces weekly occurrences on the selected weekdays, treating Monday as the start of a week.
 * Every calculation is anchored to the Monday of the week that contains the start date. Selected
 * days in that first week that fall before the start date are counted by CountBeforeStartDate and
 * subtracted, so count 1 is the first selected day on or after the start. Enumeration walks the
 * days one by one, while GetDateCore and GetMaxRepeatCountCore reach the same positions
 * arithmetically. The three derived values are computed lazily and cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Garvivik.Shared.Logics
{
    public class WeeklyRoutineDateProvider : RoutineDateProviderBase<WeeklyRepeatSettings>
    {
        UserDate? _mondayInFirstWeek = null;
        IReadOnlyList<DayOfWeek>? _dayOfWeeks = null;
        int? _countBeforeStartDate = null;

        /// <summary>
        /// Steps back by the weekday's offset from Monday; a Wednesday start steps back 2 days.
        /// </summary>
        UserDate MondayInFirstWeek => _mondayInFirstWeek ??= RepeatStartsOn.AddDays(-NumberOfDayInWeek(RepeatStartsOn.DayOfWeek, DayOfWeek.Monday));
        /// <summary>
        /// GetDateCore indexes this list by position within a week, so its order must follow the
        /// week from Monday onward.
        /// </summary>
        IReadOnlyList<DayOfWeek> DayOfWeeks => _dayOfWeeks ??= TypedRepeatSettings.DayOfWeek.Enumerate(DayOfWeek.Monday).ToArray();
        /// <summary>
        /// With Monday, Wednesday and Friday selected and a Wednesday start, only Monday lies
        /// earlier in that week, giving 1.
        /// </summary>
        int CountBeforeStartDate => _countBeforeStartDate ??= DayOfWeeks.Count(x => NumberOfDayInWeek(x, DayOfWeek.Monday) < NumberOfDayInWeek(RepeatStartsOn.DayOfWeek, DayOfWeek.Monday));

        public WeeklyRoutineDateProvider(
            WeeklyRepeatSettings typedRepeatSettings,
            UserDate repeatStartsOn,
            IRoutineFinishSettings finishSettings)
            : base(typedRepeatSettings, repeatStartsOn, finishSettings)
        {
        }

        protected override IEnumerable<(UserDate? Date, RepeatCount Count)> EnumerateDatesCore(IRoutineFinishSettings finishSettings)
        {
            var mondayInCursorWeek = MondayInFirstWeek;
            var count = new RepeatCount(1);
            while (true)
            {
                for (var i = 0; i < 7; ++i)
                {
                    if (!mondayInCursorWeek.TryAddDays(i, out var date))
                        yield break;
                    // Skips days in the first week that come before the start date.
                    if (date < RepeatStartsOn) continue;

                    if (!TypedRepeatSettings.DayOfWeek.HasFlag(date.DayOfWeek.ToDayOfWeeks()))
                        continue;

                    // The finish check runs before yielding, so an occurrence past the end date or
                    // past the count limit is never produced.
                    if (finishSettings.IsOver(date) || finishSettings.IsOver(count))
                        yield break;

                    yield return (date, count);
                    ++count;
                }

                // Jumps RepeatInterval + 1 weeks from the current Monday, so interval 0 repeats
                // every week and interval 1 every other week. A date overflow ends the sequence.
                if (!mondayInCursorWeek.TryAddDays((TypedRepeatSettings.RepeatInterval + 1) * 7, out mondayInCursorWeek))
                    break;
            }
        }

        protected override UserDate? GetDateCore(RepeatCount count)
        {
            // Shifts the count by CountBeforeStartDate so that it is measured from the anchor
            // Monday. With Monday, Wednesday and Friday selected and a Wednesday start, count 1
            // becomes 2, which gives 0 cycles and index 1 (Wednesday). Count 3 becomes 4, which
            // gives 1 cycle and index 0 (the next cycle's Monday).
            count += CountBeforeStartDate;
            var weeksBeforeStartDate = (count.Value - 1) / DayOfWeeks.Count;
            var remainingDays = (count.Value - 1) % DayOfWeeks.Count;

            var startDate = MondayInFirstWeek.AddDays(weeksBeforeStartDate * 7 * (TypedRepeatSettings.RepeatInterval + 1));
            // The cycle start is always a Monday, so this is the chosen day's offset from Monday.
            var addingDays = NumberOfDayInWeek(DayOfWeeks[remainingDays], startDate.DayOfWeek);

            return startDate.AddDays(addingDays);
        }

        protected override RepeatCount? GetMaxRepeatCountCore(UserDate maxDate)
        {
            // Each selected day contributes one occurrence per full cycle, plus one more if its
            // offset from Monday is within the partial cycle. For example, with interval 0,
            // Monday, Wednesday and Friday selected, and maxDate 10 days after the anchor, that
            // gives 1 cycle with remainder 3. Monday and Wednesday each add 2 and Friday adds 1,
            // for 5 in total, before CountBeforeStartDate is subtracted.
            var repeatIntervalRemainder = maxDate.DayNumber - MondayInFirstWeek.DayNumber;
            var totalWeeks = repeatIntervalRemainder / (7 * (TypedRepeatSettings.RepeatInterval + 1));
            var remainingDays = repeatIntervalRemainder % (7 * (TypedRepeatSettings.RepeatInterval + 1));

            return RepeatCount.CreateOrNull(
                DayOfWeeks.Select(dayOfWeek => NumberOfDayInWeek(dayOfWeek, DayOfWeek.Monday))
                    .Sum(numberOfDayInLastWeek => totalWeeks + (numberOfDayInLastWeek > remainingDays ? 0 : 1))
                - CountBeforeStartDate);
        }

        /// <summary>
        /// Adding 7 before the modulo keeps the offset in the range 0 to 6; Sunday measured from
        /// Monday gives 6.
        /// </summary>
        static int NumberOfDayInWeek(DayOfWeek dayOfWeek, DayOfWeek headDayOfWeek) => (((int)dayOfWeek - (int)headDayOfWeek + 7) % 7);
    }
}
