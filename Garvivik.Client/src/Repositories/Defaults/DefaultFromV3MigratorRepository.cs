/*
 * Lets the V3 migration code insert and look up V1-shaped user, client and client-preference
 * objects through the outbound-sync repository it extends. It uses the same forwarding as the V1
 * migrator repository.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultFromV3MigratorRepository : DefaultOutboundSyncRepository, IFromV3MigratorRepository
    {
        public DefaultFromV3MigratorRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        #region IUserRepository

        /// <summary>
        /// Objects are added as given, with no conversion.
        /// </summary>
        void IUserRepository.Insert(UserRealmObjectV1 obj) => AddRealmObject(obj);
        void IUserRepository.Insert(UserClientRealmObjectV1 obj) => AddRealmObject(obj);
        void IUserRepository.Insert(UserClientPreferenceRealmObjectV1 obj) => AddRealmObject(obj);

        /// <summary>
        /// Lookups pass the unwrapped client id value to the inherited find helper.
        /// </summary>
        UserClientRealmObjectV1 IUserRepository.GetUserClient(UserClientId userClientId) => FindRealmObjectOrNull<UserClientRealmObjectV1>(UserClientId.UnsafeGetValue(userClientId));
        UserClientPreferenceRealmObjectV1 IUserRepository.GetUserClientPreference(UserClientId userClientId) => FindRealmObjectOrNull<UserClientPreferenceRealmObjectV1>(UserClientId.UnsafeGetValue(userClientId));


        #endregion
    }
}
