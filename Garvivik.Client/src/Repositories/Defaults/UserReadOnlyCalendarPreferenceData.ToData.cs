/*
 * Turns a UserReadOnlyCalendarPreferenceRealmObjectV1 into its data type, a color a user holds for
 * a read-only calendar.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserReadOnlyCalendarPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserReadOnlyCalendarPreferenceData ToData([NotNull] this UserReadOnlyCalendarPreferenceRealmObjectV1 realmObject)
        {
            // ReadOnlyCalendarId is the same ID type that CalendarSetItemData's AnyOfObjectId
            // accepts, so the two can be matched. Color is required, so IntToColor runs on every
            // conversion.
            return new UserReadOnlyCalendarPreferenceData
            {
                UserReadOnlyCalendarPreferenceId = new ClientUserReadOnlyCalendarPreferenceId(realmObject.UserReadOnlyCalendarPreferenceId),
                UserId = new UserId(realmObject.UserId),
                ReadOnlyCalendarId = new ReadOnlyCalendarId(realmObject.ReadOnlyCalendarId),
                Color = RealmConvert.IntToColor(realmObject.Color),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
