/*
 * Defines one label inside a calendar, naming the owning CalendarId with the label's name, color
 * and attributes. Calendar set items and their positions can refer to a label through
 * ClientCalendarLabelDefinitionId, one of the four id types their ItemId is declared over.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class CalendarLabelDefinitionData : UserDataObjectBase
    {
        [NotNull]
        public ClientCalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }

        [NotNull]
        public ClientCalendarId CalendarId { get; set; }

        [NotNull]
        public string Name { get; set; }

        /// <summary>
        /// Color is required here, while the Color on CalendarSetItemData is nullable.
        /// </summary>
        [NotNull]
        public Color Color { get; set; }

        [NotNull]
        public CalendarLabelDefinitionAttributes Attributes { get; set; }

        public override string ToString()
        {
            return $"CalendarLabelDefinition({string.Join(", ", new object?[] { CalendarLabelDefinitionId })})";
        }

        public CalendarLabelDefinitionData ShallowClone()
        {
            return (CalendarLabelDefinitionData)MemberwiseClone();
        }
    }
}
