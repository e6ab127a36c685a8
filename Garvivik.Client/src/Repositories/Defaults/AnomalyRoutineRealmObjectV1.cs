using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// Represents an anomaly (exception) of a routine
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class AnomalyRoutineRealmObjectV1 : Realms.RealmObject, IUserDataRealmObject, IIdComparable<AnomalyRoutineRealmObjectV1>, ISyncRealmObject
    {
        /// <summary>
        /// The local ID (Primary Key)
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
        /// The parent routine ID
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long RoutineId { get; set; }
        /// <summary>
        /// Recurrence order
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int RepeatOrder { get; set; }
        /// <summary>
        /// True if active
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool IsActive { get; set; }
        /// <summary>
        /// The anomaly type
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int AnomalyRoutineType { get; set; }
        /// <summary>
        /// Anomaly title
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public string Title { get; set; }
        /// <summary>
        /// The start date
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public System.DateTimeOffset StartDate { get; set; }
        /// <summary>
        /// Start time within the day
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int? StartTime { get; set; }
        /// <summary>
        /// End time within the day
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int? EndTime { get; set; }
        /// <summary>
        /// True if the anomaly lasts all day
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public bool? IsAllDay { get; set; }
        /// <summary>
        /// Attribute flags
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int Attributes { get; set; }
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
        /// Explicit interface implementation, so PrimaryId is reachable only through
        /// IUserDataRealmObject and not as a public member of this class. It has no setter, so
        /// Realm does not store it as a column; it always reads the current AnomalyRoutineId
        /// primary key. Generic code handling user data can therefore identify any record by one
        /// long value without knowing this type's key name. Renaming or retyping AnomalyRoutineId
        /// means updating this mapping, or that code will read the wrong value.
        /// </summary>
        long IUserDataRealmObject.PrimaryId => AnomalyRoutineId;
    }
}
