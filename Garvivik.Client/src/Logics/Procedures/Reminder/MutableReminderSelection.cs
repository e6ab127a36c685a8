/*
 * Editable copy of a ReminderSelection: it takes the margin and flag, lets IsSelected change, and
 * ToReminderSelection builds a new value with the current flag.
 */
using Garvivik.Shared;
using System;

namespace Garvivik.Client.Logics.Procedures.Reminder
{
    public class MutableReminderSelection : IComparable<MutableReminderSelection>
    {
        public MarginMinutes MarginMinutes { get; }
        public bool IsSelected { get; set; }

        public MutableReminderSelection(MarginMinutes marginMinutes, bool isSelected)
        {
            MarginMinutes = marginMinutes;
            IsSelected = isSelected;
        }

        public MutableReminderSelection(ReminderSelection reminderSelection)
            : this(reminderSelection.MarginMinutes, reminderSelection.IsSelected)
        { }

        public ReminderSelection ToReminderSelection() => new ReminderSelection(MarginMinutes, IsSelected);

        /// <summary>
        /// Sorting compares MarginMinutes only, so two selections with equal margins compare as
        /// equal whatever their flags.
        /// </summary>
        public int CompareTo(MutableReminderSelection? other)
        {
            if (this == other) return 0;
            if (other == null) return 1;
            return MarginMinutes.CompareTo(other.MarginMinutes);
        }
    }
}
