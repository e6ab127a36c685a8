using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// Represents the schedule details of an anomaly
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class AnomalyScheduleRealmObjectV1 : Realms.RealmObject, IUserDataRealmObject, IIdComparable<AnomalyScheduleRealmObjectV1>, ISyncRealmObject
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
        /// The synchronization ID (null if not synchronized)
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
        /// The calendar ID
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long? CalendarId { get; set; }
        /// <summary>
        /// Display color (null if none)
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int? Color { get; set; }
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
        /// Attribute flags
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int Attributes { get; set; }
        /// <summary>
        /// Whether stamps are visible
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool? StampVisibility { get; set; }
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
        /// The primary key here is the parent anomaly's AnomalyRoutineId, so each anomaly has at
        /// most one schedule record and the two share an ID. For example, anomaly 42 has its
        /// schedule details under key 42 as well. A second schedule for the same anomaly would
        /// collide on the key when added to Realm, or replace the first when updating. PrimaryId is
        /// explicit and has no setter, so Realm does not persist it.
        /// </summary>
        long IUserDataRealmObject.PrimaryId => AnomalyRoutineId;
    }
}
