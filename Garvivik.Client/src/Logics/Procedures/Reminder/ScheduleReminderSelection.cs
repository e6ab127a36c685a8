/*
 * Offers reminder choices for a schedule by keeping the current selections and adding each preset
 * schedule margin not already present as an unselected entry.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Garvivik.Client.Logics.Procedures.Reminder
{
    public class ScheduleReminderSelection : ProcedureBase
    {
        public ImmutableSortedSet<MutableReminderSelection> GetSelectables(ImmutableSortedSet<ReminderSelection> currentSelections)
        {
            // Matching is by margin alone, so a current entry blocks its preset, whatever its
            // selected state.
            var originalMarginMinutes = currentSelections.Select(x => x.MarginMinutes).ToHashSet();


            // For example, current margins 5 and 10 plus the eleven presets minus 5 give twelve
            // entries.
            return currentSelections.Select(x => new MutableReminderSelection(x))
                .Concat(ReminderHelper.SelectableScheduleMarginMinutes.Where(x => !originalMarginMinutes.Contains(x)).Select(x => new MutableReminderSelection(x, false)))
                .ToImmutableSortedSet();
        }
    }
}
