/*
 * Holds the plan, stamp set, theme and ad removal statuses returned by a restoration, and decides
 * whether anything was actually restored.
 */
using Garvivik.Shared;
using Garvivik.Shared.Responses.Commerce;
using System;
using System.Linq;

namespace Garvivik.Client.Infrastructures
{
    public class RestorationResponseSet
    {
        public PlanStatusResponse[] PlanStatuses { get; set; } = Array.Empty<PlanStatusResponse>();
        public StampSetStatusResponse[] StampSetStatuses { get; set; } = Array.Empty<StampSetStatusResponse>();
        public ThemeStatusResponse[] ThemeStatuses { get; set; } = Array.Empty<ThemeStatusResponse>();
        public AdRemovalAssignmentReason? AdRemovalStatus { get; set; } = null;

        public bool HasRestoredItem
        {
            get
            {
                // Re-evaluated on each read against the current time. A plan counts only if its
                // ValidUntil is later than now, converted to JstServerDateTime. Ad removal counts
                // whenever any reason is set, while stamp sets and themes count only when
                // Activated.
                if (this.PlanStatuses.Any(x => x.ValidUntil > JstServerDateTime.ForClient.Create(DateTimeOffset.Now))) return true;

                if (this.AdRemovalStatus != null) return true;

                if (this.StampSetStatuses.Any(x=>x.Status == StampSetStatus.Activated)) return true;
                if (this.ThemeStatuses.Any(x=>x.Status== ThemeStatus.Activated)) return true;

                return false;
            }
        }
    }
}
