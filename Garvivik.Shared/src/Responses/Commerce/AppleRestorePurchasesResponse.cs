/*
 * Result of restoring Apple purchases, gathering plan, ad-removal, stamp-set and theme statuses in
 * one reply; AdRemovalStatus is nullable, so it can be absent.
 */
namespace Garvivik.Shared.Responses.Commerce
{
    public class AppleRestorePurchasesResponse
    {
        public PlanStatusResponse[] PlanStatuses { get; set; }
        public AdRemovalAssignmentReason? AdRemovalStatus { get; set; }
        public StampSetStatusResponse[] StampSetStatuses { get; set; }
        public ThemeStatusResponse[] ThemeStatuses { get; set; }
    }
}
