/*
 * Pairs a reminder margin with whether it is ticked; the validators keep only ticked entries.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Logics
{
    public class ReminderSelection : IComparable<ReminderSelection>
    {
        public MarginMinutes MarginMinutes { get; }
        public bool IsSelected { get; }

        public ReminderSelection(MarginMinutes marginMinutes, bool isSelected)
        {
            MarginMinutes = marginMinutes;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Orders by margin alone and ignores IsSelected. A null other sorts first, so this
        /// instance compares greater.
        /// </summary>
        public int CompareTo(ReminderSelection other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            if (other == null)
            {
                return 1;
            }

            return MarginMinutes.CompareTo(other.MarginMinutes);
        }
    }
}
