/*
 * Declares a Realm record keyed by a long id that stores a nullable DateTimeOffset for each of
 * five fields of a task family position. It is typed as IUserDataRealmStateObject like its sibling
 * records.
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
    public class UserTaskFamilyPositionRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// Preserve stops the linker from stripping members that Realm's woven accessors and schema
        /// discovery reach only indirectly.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public long UserTaskFamilyPositionId { get; set; }

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? UserIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ProjectIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? PositionUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? TaskFamilyTypeUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? TaskFamilyIdUpdatedAt { get; set; } = null;
    }
}
