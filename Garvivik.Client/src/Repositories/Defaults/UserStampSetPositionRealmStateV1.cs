/*
 * Declares a Realm record keyed by a long id that stores a nullable DateTimeOffset for each of
 * five tracked fields of a stamp set position. The record itself holds only these timestamps, not
 * the field values.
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
    public class UserStampSetPositionRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public long UserStampSetPositionId { get; set; }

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
        public DateTimeOffset? PositionUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? HiddenUpdatedAt { get; set; } = null;

        /// <summary>
        /// DoNotNotify keeps the PropertyChanged weaver from adding change notifications, so
        /// setting this or the other tagged properties raises no PropertyChanged event.
        /// </summary>
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? DownloadedAtUpdatedAt { get; set; } = null;
    }
}
