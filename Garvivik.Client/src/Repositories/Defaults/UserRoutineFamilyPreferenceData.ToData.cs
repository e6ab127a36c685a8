/*
 * Builds UserRoutineFamilyPreferenceData from its realm object: a user's color and starred flag
 * for a routine or an anomaly routine.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserRoutineFamilyPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserRoutineFamilyPreferenceData ToData([NotNull] this UserRoutineFamilyPreferenceRealmObjectV1 realmObject)
        {
            // RoutineFamilyId is an AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> next to
            // RoutineFamilyType, and this method does not check that they match. Color is
            // optional: a null column yields null and IntToColor is not called. IsStarred is
            // assigned as stored.
            return new UserRoutineFamilyPreferenceData
            {
                UserRoutineFamilyPreferenceId = new ClientUserRoutineFamilyPreferenceId(realmObject.UserRoutineFamilyPreferenceId),
                UserId = new UserId(realmObject.UserId),
                RoutineFamilyType = (RoutineFamilyType)realmObject.RoutineFamilyType,
                RoutineFamilyId = new AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId>(realmObject.RoutineFamilyId),
                Color = realmObject.Color is { } color3
                    ? RealmConvert.IntToColor(color3)
                    : (Shared.Media.Color?)null,
                IsStarred = realmObject.IsStarred,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt4
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt4)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
