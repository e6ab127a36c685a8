using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// Represents the task details of an anomaly
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class AnomalyTaskRealmObjectV1 : Realms.RealmObject, IUserDataRealmObject, IIdComparable<AnomalyTaskRealmObjectV1>, ISyncRealmObject
    {
        /// <summary>
        /// Corresponding AnomalyRoutineRealmObjectV1 ID
        /// (Primary Key)
        /// </summary>
        [Realms.PrimaryKey]
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long AnomalyRoutineId { get; set; }
        /// <summary>
        /// The synchronization ID
        /// (null if not synchronized)
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long? ServerAnomalyRoutineId { get; set; }
        /// <summary>
        /// True if active
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool IsActive { get; set; }
        /// <summary>
        /// The project ID
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long? ProjectId { get; set; }
        /// <summary>
        /// Color to display on calendar (null if none)
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int? CalendarColor { get; set; }
        /// <summary>
        /// Attribute flags
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int Attributes { get; set; }
        /// <summary>
        /// Long description / comment
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public string Comment { get; set; }
        /// <summary>
        /// Location name
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public string Location { get; set; }
        /// <summary>
        /// The attached file set Local ID, if any
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long? AttachmentFileSetId { get; set; }
        /// <summary>
        /// The date the entity was created
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public System.DateTimeOffset ClientCreatedAt { get; set; }
        /// <summary>
        /// The date the entity was last updated
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public System.DateTimeOffset ClientUpdatedAt { get; set; }
        /// <summary>
        /// The date the entity was deleted
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public System.DateTimeOffset? ClientDeletedAt { get; set; }
        /// <summary>
        /// The synchronization state of the entity
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int SynchronizationState { get; set; }
        /// <summary>
        /// As with the schedule record, the key is the parent anomaly's AnomalyRoutineId, so each
        /// anomaly has at most one task record and both share the same ID. A duplicate collides on
        /// the key when added to Realm, or replaces the existing record when updating. This mapping
        /// must stay in line with the [PrimaryKey] field; being explicit and without a setter,
        /// Realm does not store it.
        /// </summary>
        long IUserDataRealmObject.PrimaryId => AnomalyRoutineId;
    }
}
