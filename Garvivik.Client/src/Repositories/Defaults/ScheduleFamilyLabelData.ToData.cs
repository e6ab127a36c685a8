/*
 * Builds ScheduleFamilyLabelData from a ScheduleFamilyLabelRealmObjectV1. It attaches a calendar
 * label to a schedule, a routine or an anomaly routine.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ScheduleFamilyLabelData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ScheduleFamilyLabelData ToData([NotNull] this ScheduleFamilyLabelRealmObjectV1 realmObject)
        {
            // ScheduleFamilyId is an AnyOfObjectId over those three ID types. It is paired with
            // ScheduleFamilyType, which is cast from its stored int, and the method does not check
            // that the two match. CalendarLabelDefinitionId is required, and IsActive is assigned
            // as stored.
            return new ScheduleFamilyLabelData
            {
                ScheduleFamilyLabelId = new ClientScheduleFamilyLabelId(realmObject.ScheduleFamilyLabelId),
                ScheduleFamilyType = (ScheduleFamilyType)realmObject.ScheduleFamilyType,
                ScheduleFamilyId = new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(realmObject.ScheduleFamilyId),
                CalendarLabelDefinitionId = new ClientCalendarLabelDefinitionId(realmObject.CalendarLabelDefinitionId),
                IsActive = realmObject.IsActive,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
