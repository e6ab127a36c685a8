namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row for a plan: its name, grade, integer priority and attachment size quota.
    /// </summary>
    public class PlanMasterResponse : MasterResponseBase
    {
        public PlanId PlanId { get; set; }
        public string Name { get; set; }
        public PlanGrade Grade { get; set; }
        public int Priority { get; set; }
        public FileSize AttachmentSizeQuota { get; set; }
    }
}
