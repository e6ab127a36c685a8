/*
 * Gives the V1 migration code access to the local database through the outbound-sync repository it
 * extends. It exposes preference, attachment and V1 user-object reads and writes. Most members are
 * explicit interface implementations that forward to inherited helpers, so they can only be called
 * through an interface reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultFromV1MigratorRepository : DefaultOutboundSyncRepository, IFromV1MigratorRepository
    {
        public DefaultFromV1MigratorRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }
#pragma warning disable CA1062 // パブリック メソッドのパラメーターを null でないことを検証します
        /// <summary>
        /// Read with the usual lookups for the data taken over by the migration.
        /// </summary>
        UserClientPreferenceData IFromV1MigratorRepository.GetUserClientPreferenceById(Garvivik.Shared.UserClientId userClientId)
 #pragma warning restore CA1062 // パブリック メソッドのパラメーターを null でないことを検証します
     => GetUserClientPreferenceData(userClientId);

        /// <summary>
        /// Returns the first preference in ascending order among those for this user whose
        /// UserClientId is 0. First throws InvalidOperationException when no such entry exists.
        /// </summary>
        DailyReminderPreferenceData IFromV1MigratorRepository.GetDailyReminderPreferenceByUserId(UserId userId)
        {
            // Unwrapped to the raw int so the predicate compares it directly with the stored int
            // field.
            int rawUserId = UserId.UnsafeGetValue(userId);
            return EnumerateDailyReminderPreferenceData(x => x.UserId == rawUserId && x.UserClientId == 0, orderMode: OrderMode.Ascending).First();
        }

        /// <summary>
        /// Public rather than explicit, forwarding the deleted-set flag unchanged.
        /// </summary>
        public AttachmentFileSetData GetAttachmentFileSetOrNull(ClientAttachmentFileSetId id, bool nullIfDeleted) => GetAttachmentFileSetDataOrNull(id, nullIfDeleted);

        public IReadOnlyList<AttachmentFileData> GetAttachmentFiles(ClientAttachmentFileSetId id)
        {
            var list = EnumerateAttachmentFileDataByAttachmentFileSetId(id, null, null, OrderMode.Ascending).ToArray();
            // After the ascending enumeration, the array is sorted again in memory with the shared
            // attachment comparer, so the final order is the comparer's.
            Array.Sort(list, RepositorySortComparers.AttachmentFile);
            return list;
        }

        /// <summary>
        /// Writes the preference back through the inherited update helper.
        /// </summary>
        void IFromV1MigratorRepository.Update(UserClientPreferenceData data)
        {
            UpdateData(data);
        }

        #region IUserRepository

        /// <summary>
        /// The three Insert overloads add the V1 realm objects as given, without converting them to
        /// data types.
        /// </summary>
        void IUserRepository.Insert(UserRealmObjectV1 obj) => AddRealmObject(obj);
        void IUserRepository.Insert(UserClientRealmObjectV1 obj) => AddRealmObject(obj);
        void IUserRepository.Insert(UserClientPreferenceRealmObjectV1 obj) => AddRealmObject(obj);

        /// <summary>
        /// Both lookups pass the unwrapped client id value to the inherited find helper as the
        /// object key.
        /// </summary>
        UserClientRealmObjectV1 IUserRepository.GetUserClient(UserClientId userClientId) => FindRealmObjectOrNull<UserClientRealmObjectV1>(UserClientId.UnsafeGetValue(userClientId));
        UserClientPreferenceRealmObjectV1 IUserRepository.GetUserClientPreference(UserClientId userClientId) => FindRealmObjectOrNull<UserClientPreferenceRealmObjectV1>(UserClientId.UnsafeGetValue(userClientId));


        #endregion
    }
}
