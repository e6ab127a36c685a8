/*
 * Declares a Realm record keyed by a long id, holding nullable DateTimeOffset values for three
 * fields of a stamp history entry.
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
    public class UserStampHistoryRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public long UserStampHistoryId { get; set; }

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? UserIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? StampIdUpdatedAt { get; set; } = null;

        /// <summary>
        /// Null is a valid stored value here, because a nullable DateTimeOffset maps to an optional
        /// Realm property.
        /// </summary>
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? LastUsedAtUpdatedAt { get; set; } = null;
    }
}
