/*
 * Turns an ExternalCalendarRealmObjectV1 into ExternalCalendarData. It links a user to an external
 * calendar of a given type, together with its stored Token string.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ExternalCalendarData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ExternalCalendarData ToData([NotNull] this ExternalCalendarRealmObjectV1 realmObject)
        {
            // Token is passed through unchanged. Unlike ClientAuthenticationToken in the
            // UserClient overload, no RealmConvert call is applied to it. CalendarType is a bare
            // cast to ExternalCalendarType.
            return new ExternalCalendarData
            {
                ExternalCalendarId = new ClientExternalCalendarId(realmObject.ExternalCalendarId),
                UserId = new UserId(realmObject.UserId),
                CalendarType = (ExternalCalendarType)realmObject.CalendarType,
                Token = realmObject.Token,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
