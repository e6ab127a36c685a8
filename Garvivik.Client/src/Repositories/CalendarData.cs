/*
 * Holds one calendar with its id, a required name, a default color and attributes. Schedule
 * records and label definitions refer to it through ClientCalendarId.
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
    public class CalendarData : UserDataObjectBase
    {
        [NotNull]
        public ClientCalendarId CalendarId { get; set; }

        /// <summary>
        /// Name is declared non-nullable, but with CS8618 silenced and no constructor it stays null
        /// until whoever builds the object assigns it.
        /// </summary>
        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public Color DefaultColor { get; set; }

        [NotNull]
        public CalendarAttributes Attributes { get; set; }

        public override string ToString()
        {
            return $"Calendar({string.Join(", ", new object?[] { CalendarId })})";
        }

        public CalendarData ShallowClone()
        {
            return (CalendarData)MemberwiseClone();
        }
    }
}
