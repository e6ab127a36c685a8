/*
 * Converts a CalendarSetItemRealmObjectV1 into CalendarSetItemData, one entry of a calendar set
 * that can refer to several kinds of object through a single ItemId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="CalendarSetItemData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static CalendarSetItemData ToData([NotNull] this CalendarSetItemRealmObjectV1 realmObject)
        {
            // ItemId is wrapped in an AnyOfObjectId over four ID types. The stored ItemType, cast
            // to CalendarSetItemType with no check, is kept beside it, and this method does not
            // verify that the two agree. Color is optional: a null column leaves Color null and
            // IntToColor is not called. IsVisible is assigned as stored.
            return new CalendarSetItemData
            {
                CalendarSetItemId = new ClientCalendarSetItemId(realmObject.CalendarSetItemId),
                CalendarSetId = new ClientCalendarSetId(realmObject.CalendarSetId),
                ItemType = (CalendarSetItemType)realmObject.ItemType,
                ItemId = new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(realmObject.ItemId),
                Color = realmObject.Color is { } color3
                    ? RealmConvert.IntToColor(color3)
                    : (Shared.Media.Color?)null,
                IsVisible = realmObject.IsVisible,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt4
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt4)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
