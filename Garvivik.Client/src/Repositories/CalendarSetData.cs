/*
 * Names one set of calendars owned by a user, with its attributes. CalendarSetItemData and
 * CalendarSetItemPositionData point back to a set through CalendarSetId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class CalendarSetData : UserDataObjectBase
    {
        [NotNull]
        public ClientCalendarSetId CalendarSetId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public CalendarSetAttributes Attributes { get; set; }

        public override string ToString()
        {
            return $"CalendarSet({string.Join(", ", new object?[] { CalendarSetId })})";
        }

        /// <summary>
        /// The copy shares the Attributes object with the original, so changing it in place affects
        /// both; assigning a new property value on the copy does not.
        /// </summary>
        public CalendarSetData ShallowClone()
        {
            return (CalendarSetData)MemberwiseClone();
        }
    }
}
