/*
 * Declares a Realm record keyed by a long id that holds nullable DateTimeOffset values for four
 * fields of a task preference. Each value starts null.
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
    public class UserTaskPreferenceRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// Realm keeps only one object per key value. Adding a duplicate without update mode throws
        /// rather than merging the timestamps.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public long UserTaskPreferenceId { get; set; }

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? UserIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? TaskIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ColorUpdatedAt { get; set; } = null;

        /// <summary>
        /// Values read back lose their original offset, because Realm keeps DateTimeOffset in UTC.
        /// </summary>
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? IsStarredUpdatedAt { get; set; } = null;
    }
}
