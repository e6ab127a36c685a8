/*
 * Builds ScheduleTemplatePositionData from a ScheduleTemplatePositionRealmObjectV1, giving a
 * schedule template its Position.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ScheduleTemplatePositionData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ScheduleTemplatePositionData ToData([NotNull] this ScheduleTemplatePositionRealmObjectV1 realmObject)
        {
            // The template ID is the only identifier mapped; no separate position ID is set.
            // Position is assigned unchanged.
            return new ScheduleTemplatePositionData
            {
                ScheduleTemplateId = new ClientScheduleTemplateId(realmObject.ScheduleTemplateId),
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
