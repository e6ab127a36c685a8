/*
 * Describes the plan being left, with its assignment reason and optional commodity id, and the
 * ToPlanId being moved to.
 */
namespace Garvivik.Shared.Requests
{
    public class GetPlanCancelSurveyPageRequest
    {
        public PlanId FromPlanId { get; set; } // 永続的会員アップグレードがテーマ付与で可能になった場合はRevokable版しかない
        public PlanAssignmentReason FromPlanAssignmentReason { get; set; }
        public PlanCommodityId? FromPlanCommodityId { get; set; }
        /// <summary>
        /// PremiumPlan|MemberPlanIdどちらで叩いても内容は区別しない
        /// </summary>
        public PlanId ToPlanId { get; set; }
    }
}
