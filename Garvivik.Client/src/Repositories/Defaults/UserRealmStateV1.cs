/*
 * Declares a Realm record keyed by an int user id that holds one nullable DateTimeOffset per
 * tracked user field, each property ending in UpdatedAt. The class has no logic of its own.
 * Realm's weaver and the attributes govern how it is stored, and the IUserDataRealmStateObject
 * interface lets the record be handled alongside its sibling state records.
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
    public class UserRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// An unset int key stays 0, so two records added without setting it share a key. Adding
        /// the second without update mode makes Realm throw instead of storing it.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public int UserId { get; set; }

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? EmailAddressUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ScreenNameUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? NameUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? RegistrationTypeUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? IsAdHiddenUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? EmailAddressVerifiedAtUpdatedAt { get; set; } = null;
    }
}
