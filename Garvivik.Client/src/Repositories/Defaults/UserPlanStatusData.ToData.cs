/*
 * Converts a UserPlanStatusRealmObjectV1 into UserPlanStatusData: the plan a user holds, with an
 * optional commodity, ActivatedAt and ValidUntil times, an assignment reason and an assigning
 * service.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserPlanStatusData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserPlanStatusData ToData([NotNull] this UserPlanStatusRealmObjectV1 realmObject)
        {
            // ActivatedAt and ValidUntil use DateTimeOffsetToJstServerDateTime, not the client
            // converter used for the bookkeeping timestamps, so they come out as
            // JstServerDateTime. PlanCommodityId is null when unset. ValidUntil is required, and
            // this method does not compare it with ActivatedAt. Reason, AssignedService and
            // Attributes are bare enum casts.
            return new UserPlanStatusData
            {
                UserPlanStatusId = new ClientUserPlanStatusId(realmObject.UserPlanStatusId),
                UserId = new UserId(realmObject.UserId),
                PlanId = new PlanId(realmObject.PlanId),
                PlanCommodityId = realmObject.PlanCommodityId is { } planCommodityId3
                    ? new PlanCommodityId(planCommodityId3)
                    : (PlanCommodityId?)null,
                ActivatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(realmObject.ActivatedAt),
                ValidUntil = RealmConvert.DateTimeOffsetToJstServerDateTime(realmObject.ValidUntil),
                Reason = (PlanAssignmentReason)realmObject.Reason,
                AssignedService = (PlanAssignedService)realmObject.AssignedService,
                Attributes = (UserPlanStatusAttributes)realmObject.Attributes,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt4
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt4)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
