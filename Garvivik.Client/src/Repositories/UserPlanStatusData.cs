/*
 * Records a plan assignment for a user: the plan, the reason, an optional commodity id, the
 * assigned service and attributes. ActivatedAt and ValidUntil are held as JstServerDateTime
 * values.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class UserPlanStatusData : UserDataObjectBase
    {
        [NotNull] public ClientUserPlanStatusId UserPlanStatusId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public PlanId PlanId { get; set; }
        [NotNull] public PlanAssignmentReason Reason { get; set; }
        /// <summary>
        /// This is the only optional field, so an assignment may carry no commodity id.
        /// </summary>
        public PlanCommodityId? PlanCommodityId { get; set; }
        [NotNull] public JstServerDateTime ActivatedAt { get; set; }
        [NotNull] public JstServerDateTime ValidUntil { get; set; }
        [NotNull] public PlanAssignedService AssignedService { get; set; }
        [NotNull] public UserPlanStatusAttributes Attributes { get; set; }

        public override string ToString() => $"{nameof(UserPlanStatus)}({string.Join(", ", UserPlanStatusId)})";
    }
}
