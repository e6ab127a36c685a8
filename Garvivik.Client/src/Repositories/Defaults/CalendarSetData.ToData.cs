/*
 * Maps a CalendarSetRealmObjectV1 to CalendarSetData, a named set owned by one user, with its
 * attributes and client timestamps.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="CalendarSetData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static CalendarSetData ToData([NotNull] this CalendarSetRealmObjectV1 realmObject)
        {
            // Only ClientDeletedAt has a null branch. CalendarSetId and UserId are wrapped
            // unconditionally, and Attributes is a plain cast to CalendarSetAttributes.
            return new CalendarSetData
            {
                CalendarSetId = new ClientCalendarSetId(realmObject.CalendarSetId),
                UserId = new UserId(realmObject.UserId),
                Name = realmObject.Name,
                Attributes = (CalendarSetAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
