/*
 * Returns the restored state for every commodity family: plan, stamp-set and theme status arrays,
 * plus an ad-removal reason.
 */
using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Commerce;

[Preserve(AllMembers = true)]
public class AppleStoreKit2RestorePurchasesResponse
{
    public PlanStatusResponse[] PlanStatuses { get; set; }

    /// <summary>
    /// Nullable, so a restore can report no ad-removal state.
    /// </summary>
    public AdRemovalAssignmentReason? AdRemovalStatus { get; set; }

    public StampSetStatusResponse[] StampSetStatuses { get; set; }

    public ThemeStatusResponse[] ThemeStatuses { get; set; }
}
