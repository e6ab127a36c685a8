/*
 * Read-only selection holders: the calendar one pairs a label definition with a calendar set item
 * position, while the project one carries only a project-wide label definition.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public class CalendarLabelSelectionBundle
    {
        /// <summary>
        /// Both arguments are stored as given; NotNull is an annotation for analyzers, and nothing
        /// here rejects null.
        /// </summary>
        public CalendarLabelSelectionBundle([NotNull] CalendarLabelDefinitionData data, [NotNull] CalendarSetItemPositionData calendarSetItemPosition)
        {
            Data = data;
            CalendarSetItemPosition = calendarSetItemPosition;
        }

        [NotNull]
        public CalendarLabelDefinitionData Data { get; }

        [NotNull]
        public CalendarSetItemPositionData CalendarSetItemPosition { get; }
    }

    public class ProjectLabelSelectionBundle
    {
        public ProjectLabelSelectionBundle([NotNull] ProjectGlobalLabelDefinitionData data)
        {
            Data = data;
        }

        [NotNull]
        public ProjectGlobalLabelDefinitionData Data { get; }
    }
}
