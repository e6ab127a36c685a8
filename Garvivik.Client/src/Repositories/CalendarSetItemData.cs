/*
 * Records one entry in a calendar set: the set it belongs to, what kind of item it is, the item's
 * id, a visibility flag and an optional color.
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
    public class CalendarSetItemData : UserDataObjectBase
    {
        [NotNull]
        public ClientCalendarSetItemId CalendarSetItemId { get; set; }

        [NotNull]
        public ClientCalendarSetId CalendarSetId { get; set; }

        [NotNull]
        public CalendarSetItemType ItemType { get; set; }

        /// <summary>
        /// ItemId is declared over four id types, and ItemType sits beside it; this class does not
        /// check that the two agree, so writers must keep them matched.
        /// </summary>
        [NotNull]
        public AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> ItemId { get; set; }

        /// <summary>
        /// A plain bool, so an item created without setting it reads false.
        /// </summary>
        [NotNull]
        public bool IsVisible { get; set; }

        public Color? Color { get; set; }

        public override string ToString()
        {
            return $"CalendarSetItem({string.Join(", ", new object?[] { CalendarSetItemId })})";
        }

        public CalendarSetItemData ShallowClone()
        {
            return (CalendarSetItemData)MemberwiseClone();
        }
    }
}
