/*
 * Immutable holder that groups a calendar label definition with a calendar set item and that
 * item's position, all assigned once in the constructor.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public class CalendarLabelDataBundle
    {
        [NotNull] public CalendarLabelDefinitionData LabelDefinition { get; }
        /// <summary>
        /// Unlike the other two members, this one carries no NotNull annotation, so it may be null.
        /// </summary>
        public CalendarSetItemData CalendarSetItem { get; }
        [NotNull] public CalendarSetItemPositionData CalendarSetItemPosition { get; }

        public CalendarLabelDataBundle([NotNull] CalendarLabelDefinitionData labelDefinition, CalendarSetItemData calendarSetItem, [NotNull] CalendarSetItemPositionData calendarSetItemPosition)
        {
            LabelDefinition = labelDefinition;
            CalendarSetItem = calendarSetItem;
            CalendarSetItemPosition = calendarSetItemPosition;
        }
    }
}
