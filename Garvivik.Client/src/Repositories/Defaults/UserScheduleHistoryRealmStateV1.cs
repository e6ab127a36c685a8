/*
 * Declares a Realm record keyed by a long id whose three nullable DateTimeOffset properties each
 * hold a time for one field of a schedule history entry.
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
    public class UserScheduleHistoryRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// Realm allows one object per key value. Adding another with the same id fails unless the
        /// add is done in update mode, which overwrites the existing record.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public long UserScheduleHistoryId { get; set; }

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? UserIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? CalendarIdUpdatedAt { get; set; } = null;

        [Preserve]
        [DoNotNotify]
        [WovenProperty]
        public DateTimeOffset? ScheduleIdUpdatedAt { get; set; } = null;
    }
}
