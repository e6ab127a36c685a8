namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row linking one plan, by PlanId, to one plan feature.
    /// </summary>
    public class PlanFeatureMapMasterResponse : MasterResponseBase
    {
        public PlanFeatureMapId PlanFeatureMapId { get; set; }
        public PlanId PlanId { get; set; }
        public PlanFeature Feature { get; set; }
    }
}
