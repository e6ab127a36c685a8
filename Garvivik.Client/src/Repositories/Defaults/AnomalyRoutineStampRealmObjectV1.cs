using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// Represents a stamp placed on an anomaly
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class AnomalyRoutineStampRealmObjectV1 : Realms.RealmObject, IUserDataRealmObject, IIdComparable<AnomalyRoutineStampRealmObjectV1>, ISyncRealmObject
    {
        /// <summary>
        /// The anomaly to which this is attached
        /// Primary Key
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
        /// The stamp ID
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int StampId { get; set; }
        /// <summary>
        /// Horizontal position
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public float PositionX { get; set; }
        /// <summary>
        /// Vertical position
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public float PositionY { get; set; }
        /// <summary>
        /// Date/time stamp was placed
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public System.DateTimeOffset PlacedAt { get; set; }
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
        /// PrimaryId returns AnomalyRoutineId because that field is this record's primary key, so
        /// there can be at most one stamp record per anomaly. Adding a second stamp for the same
        /// anomaly with Realm's Add throws on the duplicate key unless update is requested, in
        /// which case it overwrites the existing stamp. Being explicit and without a setter, it is
        /// not stored by Realm.
        /// </summary>
        long IUserDataRealmObject.PrimaryId => AnomalyRoutineId;
    }
}
