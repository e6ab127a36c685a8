/*
 * Declares a Realm record keyed by a long id that keeps a nullable DateTimeOffset for each of the
 * nine tracked fields of a stamp set status. With the most properties of these records, it is the
 * one most affected by schema changes. Adding, removing or renaming any property changes the Realm
 * schema and needs a schema version change or migration.
 */
using System;

using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /**
     * This will always be a reflection of the latest version of the Entity.
     */
    [Preserve(AllMembers = true)]
    public class UserStampSetStatusRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// The key must be set before the record is added. A long left at its default of 0 collides
        /// with any other record whose key was also left unset.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public long UserStampSetStatusId { get; set; }

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? UserIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? StampSetIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? NameUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ReasonUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? StampSetCommodityIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? StampSetCommoditySKUIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ActivatedAtUpdatedAt { get; set; } = null;

        /// <summary>
        /// Realm stores DateTimeOffset as UTC. Comparing two of these timestamps compares instants,
        /// not the local clock readings they were written with.
        /// </summary>
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? StatusUpdatedAt { get; set; } = null; 

        /// <summary>
        /// The initializer is not required for a nullable property. It only states the starting
        /// value, which Realm persists as an empty optional value.
        /// </summary>
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? UsableUntilUpdatedAt { get; set; } = null;
    }
}
