/*
 * Declares a Realm record keyed by a long id that stores one nullable DateTimeOffset for each
 * tracked field of a routine family preference. Every timestamp starts as null until code assigns
 * it.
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
    public class UserRoutineFamilyPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// This key is the record's identity in Realm. Renaming it or changing its type alters the
        /// stored schema, which Realm only accepts with a schema version change or migration.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public long UserRoutineFamilyPreferenceId { get; set; }

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? UserIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? RoutineFamilyTypeUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? RoutineFamilyIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ColorUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? IsStarredUpdatedAt { get; set; } = null;
    }
}
