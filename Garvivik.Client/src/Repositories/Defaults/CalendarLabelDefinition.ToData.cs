/*
 * Creates a CalendarLabelDefinitionData from a CalendarLabelDefinitionRealmObjectV1: a named,
 * colored label that belongs to one calendar through CalendarId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="CalendarLabelDefinitionData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static CalendarLabelDefinitionData ToData([NotNull] this CalendarLabelDefinitionRealmObjectV1 realmObject)
        {
            // Both IDs are required and are wrapped without a null branch. Color is required too,
            // so IntToColor runs on every call. Attributes is cast straight to
            // CalendarLabelDefinitionAttributes without a range check. ClientDeletedAt maps to
            // null when the row has no deletion time.
            return new CalendarLabelDefinitionData
            {
                CalendarLabelDefinitionId = new ClientCalendarLabelDefinitionId(realmObject.CalendarLabelDefinitionId),
                CalendarId = new ClientCalendarId(realmObject.CalendarId),
                Name = realmObject.Name,
                Color = RealmConvert.IntToColor(realmObject.Color),
                Attributes = (CalendarLabelDefinitionAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
