using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// Represents a reminder for an anomaly
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class AnomalyRoutineReminderRealmObjectV1 : Realms.RealmObject, IUserDataRealmObject, IIdComparable<AnomalyRoutineReminderRealmObjectV1>, ISyncRealmObject
    {
        /// <summary>
        /// The local ID
        /// (Primary Key)
        /// </summary>
        [Realms.PrimaryKey]
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long AnomalyRoutineReminderId { get; set; }
        /// <summary>
        /// The synchronization ID
        /// (null if not synchronized)
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long? ServerAnomalyRoutineReminderId { get; set; }
        /// <summary>
        /// The user ID
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int UserId { get; set; }
        /// <summary>
        /// The anomaly this reminder belongs to
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public long AnomalyRoutineId { get; set; }
        /// <summary>
        /// The reminder type
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int AnomalyRoutineReminderType { get; set; }
        /// <summary>
        /// Minutes before the anomaly for the reminder
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [Realms.Preserve]
        [Realms.WovenProperty]
        public int MarginMinutes { get; set; }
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
        /// PrimaryId maps to this reminder's own key, AnomalyRoutineReminderId, not to
        /// AnomalyRoutineId. Several reminders can therefore point at the same anomaly, each with
        /// its own key, for example two reminders on anomaly 5 with MarginMinutes 10 and 60. Being
        /// explicit and without a setter, it is not persisted by Realm.
        /// </summary>
        long IUserDataRealmObject.PrimaryId => AnomalyRoutineReminderId;
    }
}
