/*
 * Stores the ordering slot of one item in a calendar set, naming the set, the item kind and id,
 * and an integer Position. It repeats the item key fields of CalendarSetItemData but keeps
 * ordering in a separate record with its own id.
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
    public class CalendarSetItemPositionData : UserDataObjectBase
    {
        [NotNull]
        public ClientCalendarSetItemPositionId CalendarSetItemPositionId { get; set; }

        [NotNull]
        public ClientCalendarSetId CalendarSetId { get; set; }

        [NotNull]
        public CalendarSetItemType ItemType { get; set; }

        [NotNull]
        public AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId> ItemId { get; set; }

        /// <summary>
        /// Position is a plain int, so an unset record reads 0; unlike AttachmentFileData.Position
        /// it cannot be null.
        /// </summary>
        [NotNull]
        public int Position { get; set; }

        public override string ToString()
        {
            return $"CalendarSetItemPosition({string.Join(", ", new object?[] { CalendarSetItemPositionId })})";
        }

        public CalendarSetItemPositionData ShallowClone()
        {
            return (CalendarSetItemPositionData)MemberwiseClone();
        }
    }
}
