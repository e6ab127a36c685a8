/*
 * Gives source categories an order: first by Type, and within one Type by Name using the current
 * culture. For example, two categories of equal Type named "b" and "a" sort as "a" first.
 */
using System;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public readonly struct CalendarItemSourceCategory : IComparable<CalendarItemSourceCategory>
    {
        public CalendarItemSourceCategoryType Type { get; }
        public string Name { get; }

        public CalendarItemSourceCategory(CalendarItemSourceCategoryType type, string name)
        {
            Type = type;
            Name = name;
        }

        public int CompareTo(CalendarItemSourceCategory other)
        {
            var tmp = Type.CompareTo(other.Type);
            if (tmp != 0) return tmp;
            return string.Compare(Name, other.Name, StringComparison.CurrentCulture);
        }
    }
}
