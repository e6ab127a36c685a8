/*
 * Turns a UserClientWidgetCountMetricsRealmObjectV1 into UserClientWidgetCountMetricsData, a Count
 * for one WidgetKind on one client.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserClientWidgetCountMetricsData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserClientWidgetCountMetricsData ToData([NotNull] this UserClientWidgetCountMetricsRealmObjectV1 realmObject)
        {
            // Count is assigned unchanged; this method does not reset, sum or bound it. WidgetKind
            // is cast from the stored int without a check.
            return new UserClientWidgetCountMetricsData
            {
                UserClientWidgetCountMetricsId = new ClientUserClientWidgetCountMetricsId(realmObject.UserClientWidgetCountMetricsId),
                UserClientId = new UserClientId(realmObject.UserClientId),
                WidgetKind = (WidgetKind)realmObject.WidgetKind,
                Count = realmObject.Count,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
