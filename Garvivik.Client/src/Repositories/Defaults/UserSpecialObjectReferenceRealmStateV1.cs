/*
 * Declares a Realm record keyed by a long id that keeps a nullable DateTimeOffset for each of
 * three fields of a special object reference.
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
    public class UserSpecialObjectReferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public long UserSpecialObjectReferenceId { get; set; }

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? UserIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ObjectReferenceTypeUpdatedAt { get; set; } = null;

        /// <summary>
        /// Realm stores DateTimeOffset values as UTC, so a value read back keeps the same instant
        /// but not the offset it was written with.
        /// </summary>
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ObjectIdUpdatedAt { get; set; } = null;
    }
}
