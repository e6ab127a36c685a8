/*
 * Turns a CalendarRealmObjectV1 into CalendarData, with its typed calendar ID, name, default
 * color, attributes and client timestamps.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="CalendarData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static CalendarData ToData([NotNull] this CalendarRealmObjectV1 realmObject)
        {
            // DefaultColor has no null branch, so IntToColor is called for it on every conversion,
            // unlike the optional Color fields on schedules. Attributes is a bare cast to
            // CalendarAttributes.
            return new CalendarData
            {
                CalendarId = new ClientCalendarId(realmObject.CalendarId),
                Name = realmObject.Name,
                DefaultColor = RealmConvert.IntToColor(realmObject.DefaultColor),
                Attributes = (CalendarAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
