/*
 * Defines the row models of a calendar source list. An abstract base holds a category and reports
 * a fixed ItemViewType, which is enough to tell header, source and command rows apart. A Source
 * row wraps a calendar item source together with the provider that can change it, and it reads
 * visibility and color through the current value. UpdateSource swaps that value in place, so the
 * same row object shows later changes. A Command row carries a CommandDefinition made of a
 * drawable id and a string resource id.
 */
using AndroidX.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.ViewModels
{
    public abstract class CalendarItemSourceListViewModelItem
    {
        public abstract ItemViewType Type { get; }

        public CalendarItemSourceCategory Category { get; }

        protected CalendarItemSourceListViewModelItem(CalendarItemSourceCategory category)
        {
            Category = category;
        }

        public class Header : CalendarItemSourceListViewModelItem
        {
            public override ItemViewType Type => ItemViewType.Header;

            public Header(CalendarItemSourceCategory category) : base(category)
            {
            }
        }

        public class Source : CalendarItemSourceListViewModelItem
        {
            public override ItemViewType Type => ItemViewType.Source;

            public ICalendarItemSource Value { get; private set; }

            public IComplexCalendarItemProvider Provider { get; }

            /// <summary>
            /// Read from the current Value on each access, so after UpdateSource it reflects the
            /// new settings without rebuilding the row.
            /// </summary>
            public bool IsVisible => Value.Settings.IsVisible;

            public Garvivik.Shared.Media.Color Color => Value.Color;

            /// <summary>
            /// Only labels can be deleted, and never those carrying the Inbox attribute.
            /// </summary>
            public bool CanDelete =>
                Value is CalendarLabel cl &&
                !cl.Attributes.HasFlag(Garvivik.Shared.CalendarLabelDefinitionAttributes.Inbox);

            /// <summary>
            /// The category is taken from the wrapped source, so value must not be null when the
            /// row is built.
            /// </summary>
            public Source(ICalendarItemSource value, IComplexCalendarItemProvider provider) : base(value.Category)
            {
                Value = value;
                Provider = provider;
            }

            /// <summary>
            /// Only Value changes; Provider and Category keep what they were given at construction,
            /// even if the new source reports a different category.
            /// </summary>
            public void UpdateSource(ICalendarItemSource source)
            {
                Value = source;
            }
        }

        public class CommandDefinition
        {
            /// <summary>
            /// The annotations mark these ints as Android resource ids: a drawable for the icon and
            /// a string for the caption.
            /// </summary>
            [DrawableRes]
            public int Icon { get; }

            [StringRes]
            public int Caption { get; }

            public CommandDefinition([DrawableRes] int icon, [StringRes] int caption)
            {
                Icon = icon;
                Caption = caption;
            }
        }

        public class Command : CalendarItemSourceListViewModelItem
        {
            public override ItemViewType Type => ItemViewType.Command;

            public CommandDefinition Definition { get; }

            public Command(CalendarItemSourceCategory category, CommandDefinition definition) : base(category)
            {
                Definition = definition;
            }
        }

        public enum ItemViewType
        {
            Header,
            Source,
            Command,
        }
    }
}
