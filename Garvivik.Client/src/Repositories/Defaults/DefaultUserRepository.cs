/*
 * Adds and looks up user, user client and user client preference objects in their stored form
 * instead of through data records, using explicit interface implementations on the outbound sync
 * base.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultUserRepository : DefaultOutboundSyncRepository, IUserRepository
    {
        public DefaultUserRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        void IUserRepository.Insert(UserRealmObjectV1 obj)
        {
            // The object is added as given; no timestamps or ids are set here.
            AddRealmObject(obj);
        }

        void IUserRepository.Insert(UserClientRealmObjectV1 obj)
        {
            AddRealmObject(obj);
        }

        void IUserRepository.Insert(UserClientPreferenceRealmObjectV1 obj)
        {
            AddRealmObject(obj);
        }

        UserClientRealmObjectV1 IUserRepository.GetUserClient(UserClientId userClientId)
        {
            // Both lookups use the same raw user client id as the key, so a client and its
            // preference record share it, and either call returns null when nothing is found.
            return FindRealmObjectOrNull<UserClientRealmObjectV1>(UserClientId.UnsafeGetValue(userClientId));
        }

        UserClientPreferenceRealmObjectV1 IUserRepository.GetUserClientPreference(UserClientId userClientId)
        {
            return FindRealmObjectOrNull<UserClientPreferenceRealmObjectV1>(UserClientId.UnsafeGetValue(userClientId));
        }
    }
}
