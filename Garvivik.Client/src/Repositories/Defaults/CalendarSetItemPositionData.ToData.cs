/*
 * Builds CalendarSetItemPositionData from a CalendarSetItemPositionRealmObjectV1, recording an
 * item of a calendar set together with its Position.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="CalendarSetItemPositionData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static CalendarSetItemPositionData ToData([NotNull] this CalendarSetItemPositionRealmObjectV1 realmObject)
        {
            // ItemType and ItemId are mapped exactly as in the CalendarSetItemData overload, using
            // the same AnyOfObjectId over four ID types. Position is assigned unchanged, and no
            // ordering or uniqueness among positions is enforced here. Only ClientDeletedAt can be
            // null.
            return new CalendarSetItemPositionData
            {
                CalendarSetItemPositionId = new ClientCalendarSetItemPositionId(realmObject.CalendarSetItemPositionId),
                CalendarSetId = new ClientCalendarSetId(realmObject.CalendarSetId),
                ItemType = (CalendarSetItemType)realmObject.ItemType,
                ItemId = new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(realmObject.ItemId),
                Position = realmObject.Position,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
