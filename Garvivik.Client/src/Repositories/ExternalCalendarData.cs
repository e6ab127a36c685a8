/*
 * Links a user to one external calendar, holding its calendar type and a Token string.
 * CalendarSetItemData can reference it through ClientExternalCalendarId.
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
    public class ExternalCalendarData : UserDataObjectBase
    {
        [NotNull]
        public ClientExternalCalendarId ExternalCalendarId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public ExternalCalendarType CalendarType { get; set; }

        [NotNull]
        public string Token { get; set; }

        public override string ToString()
        {
            // Only ExternalCalendarId is printed, so the Token value does not reach logs through
            // this method.
            return $"ExternalCalendar({string.Join(", ", new object?[] { ExternalCalendarId })})";
        }

        public ExternalCalendarData ShallowClone()
        {
            return (ExternalCalendarData)MemberwiseClone();
        }
    }
}
