/*
 * Describes one plan assignment: plan id, reason, optional commodity id, server activation and
 * expiry times, assigned service and status attributes.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class PlanStatusResponse {
        public PlanId PlanId { get; set; }
        public PlanAssignmentReason Reason { get; set; }
        public PlanCommodityId? PlanCommodityId { get; set; } 

        public JstServerDateTime ActivatedAt { get; set; }
        public JstServerDateTime ValidUntil { get; set; }

        public PlanAssignedService AssignedService { get; set; }
        public UserPlanStatusAttributes Attributes { get; set; }
    }
}
