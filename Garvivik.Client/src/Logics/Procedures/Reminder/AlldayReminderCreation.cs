/*
 * Supplies the defaults for building an all-day reminder: a fixed initial time of nine hours, and
 * a sorted set of selectable date values from 0 through 7 in which only 0 starts selected.
 */
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Garvivik.Client.Logics.Procedures.Reminder
{
    public class AlldayReminderCreation
    {
        public class SelectableDates : IComparable<SelectableDates>
        {
            public int Date { get; }
            public ReactiveProperty<bool> IsSelected { get; set; }

            public SelectableDates(int date, bool isSelected)
            {
                this.Date = date;
                this.IsSelected = new ReactiveProperty<bool>(isSelected);
            }

            /// <summary>
            /// Orders by Date alone, so a sorted set keeps one entry per date, and a null other
            /// sorts first.
            /// </summary>
            public int CompareTo(SelectableDates? other)
            {
                if (this == other) return 0;
                if (other == null) return 1;
                return Date.CompareTo(other.Date);
            }
        }

        private readonly static ImmutableSortedSet<int> _selectableDates = new[] { 0, 1, 2, 3, 4, 5, 6, 7 }.ToImmutableSortedSet();
        private readonly static UserTime _initialTime = new UserTime(TimeSpan.FromHours(9.0));

        public UserTime InitialTime => _initialTime;

        /// <summary>
        /// Builds new objects on every call, so changing a selection flag in one returned set
        /// leaves other sets untouched.
        /// </summary>
        public ImmutableSortedSet<SelectableDates> GetSelectableDates() => _selectableDates.Select(x => new SelectableDates(x, x == 0)).ToImmutableSortedSet();
    }
}
